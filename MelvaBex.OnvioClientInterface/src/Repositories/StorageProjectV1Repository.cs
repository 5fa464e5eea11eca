namespace MelvaBex.OnvioClientInterface.Repositories
{
    using MelvaBex.OnvioClientInterface.Dtos;
    using MelvaBex.OnvioClientInterface.Enumerations;
    using MelvaBex.OnvioClientInterface.Interfaces;
    using MelvaBex.OnvioClientInterface.Repositories.Interfaces;
    using MelvaBex.OnvioClientInterface.Utilities;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using IBaseRepository = Interfaces.IBaseRepository;

    /// <summary>
    /// Storage project repository class.
    /// </summary>
    public class StorageProjectV1Repository : BaseRepository, IStorageProjectV1Repository
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StorageProjectV1Repository"/> class.
        /// </summary>
        /// <param name="settingsProvider">
        /// The settings provider.
        /// </param>
        /// <param name="authenticationProvider">
        /// The authentication provider.
        /// </param>
        /// <param name="httpHelper">
        /// The HTTP helper.
        /// </param>
        public StorageProjectV1Repository(
            ISettingsProvider settingsProvider,
            IAuthenticationProvider authenticationProvider,
            IHttpHelper httpHelper) : base(settingsProvider, authenticationProvider, httpHelper)
        {
        }

        /// <summary>
        /// checks if project exists or not 
        /// </summary>
        /// <param name="projectDtos">project data transmit object</param>
        /// <returns>project exists data transmit object</returns>
        public ProjectExistsV1Dto Exists(IList<ProjectV1Dto> projectDtos)
        {
            // An empty list is rejected like a null one, with ArgumentNullException, so callers
            // must make sure there is at least one project before asking.
            if (projectDtos == null || !projectDtos.Any())
            {
                throw new ArgumentNullException("projectDtos");
            }

            // The address comes from the root URL setting plus the project-exists entry, and the
            // empty dictionary supplies no values for it.
            Uri url = UrlBuilder.GetUrlFromAttribute(SettingsProvider.OnvioRootUrl, OnvioServiceUrl.ProjectExistV1Post, new Dictionary<string, string>());

            // All projects go as one JSON array in a single POST, and one ProjectExistsV1Dto comes
            // back for the whole batch.
            return CallWebApiAndAuthenticateIfNecessary<ProjectExistsV1Dto>(url, HttpMethod.Post, JsonConvert.SerializeObject(projectDtos));
        }

        /// <summary>
        /// post project offline data
        /// </summary>
        /// <param name="projectDto">project data transmit object</param>
        /// <returns>Project offline post data transmit object</returns>
        /// <exception cref="ArgumentNullException">
        /// Project can not be null
        /// </exception>
        public ProjectCreateDto Post(ProjectV1Dto projectDto)
        {
            // Only null is rejected here, and the project's contents are sent as they are.
            if (projectDto == null)
            {
                throw new ArgumentNullException("projectDto");
            }

            Uri url = UrlBuilder.GetUrlFromAttribute(SettingsProvider.OnvioRootUrl, OnvioServiceUrl.ProjectV1Post, new Dictionary<string, string>());

            // The reply is read as a ProjectCreateDto, not as the type that was sent.
            return CallWebApiAndAuthenticateIfNecessary<ProjectCreateDto>(url, HttpMethod.Post, JsonConvert.SerializeObject(projectDto));
        }
    }
}
