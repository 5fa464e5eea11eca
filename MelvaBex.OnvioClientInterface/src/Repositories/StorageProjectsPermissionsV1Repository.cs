/*
 * Adds permissions to one storage project. The single method checks its arguments, fills
 * '{ProjectId}' in the StorageProjectsPermissionsV1Put template under
 * SettingsProvider.OnvioRootUrl, and sends the criteria as a JSON PUT body through the inherited
 * CallWebApiAndAuthenticateIfNecessary.
 */
namespace MelvaBex.OnvioClientInterface.Repositories
{
    using System;
    using System.Collections.Generic;
    using System.Net.Http;
    using MelvaBex.OnvioClientInterface.Dtos;
    using MelvaBex.OnvioClientInterface.Enumerations;
    using MelvaBex.OnvioClientInterface.Interfaces;
    using MelvaBex.OnvioClientInterface.Repositories.Interfaces;
    using MelvaBex.OnvioClientInterface.Utilities;
    using Newtonsoft.Json;

    /// <summary>
    /// Add permissions to project
    /// </summary>
    public class StorageProjectsPermissionsV1Repository : BaseRepository, IStorageProjectsPermissionsV1Repository
    {
        /// <summary>
        /// The Constructor
        /// </summary>
        public StorageProjectsPermissionsV1Repository(ISettingsProvider settingsProvider, IAuthenticationProvider authenticationProvider, IHttpHelper httpHelper)
            : base(settingsProvider, authenticationProvider, httpHelper)
        {
        }

        /// <summary>
        /// Adds permissions to a project
        /// </summary>
        public void Put(string projectId, AddPermissionsCriteriaV1Dto addPermissionsCriteriaV1Dto)
        {
            /* Preconditions */
            if (string.IsNullOrEmpty(projectId))
            {
                throw new ArgumentNullException(nameof(projectId));
            }

            // The criteria object is required because it becomes the entire request body.
            if (addPermissionsCriteriaV1Dto == null)
            {
                throw new ArgumentNullException(nameof(addPermissionsCriteriaV1Dto));
            }

            /* Method */
            var urlArguments = new Dictionary<string, string> { { "{ProjectId}", projectId } };
            // Only the project id is placed in the URL. Which permissions are added is carried
            // entirely in the body.
            var url = UrlBuilder.GetUrlFromAttribute(this.SettingsProvider.OnvioRootUrl, OnvioServiceUrl.StorageProjectsPermissionsV1Put, urlArguments);
            // The response is read as AddPermissionsCriteriaV1Dto and discarded, since the method
            // returns void.
            this.CallWebApiAndAuthenticateIfNecessary<AddPermissionsCriteriaV1Dto>(url, HttpMethod.Put, JsonConvert.SerializeObject(addPermissionsCriteriaV1Dto));
        }
    }
}
