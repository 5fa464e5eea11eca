/*
 * Performs a parameterless status check against the Onvio service. It builds a fixed URL under
 * SettingsProvider.OnvioRootUrl and returns the StatusV1Dto read through the inherited
 * CallWebApiAndAuthenticateIfNecessary.
 */
namespace MelvaBex.OnvioClientInterface.Repositories
{
    using System.Collections.Generic;
    using System.Net.Http;
    using MelvaBex.OnvioClientInterface.Dtos;
    using MelvaBex.OnvioClientInterface.Enumerations;
    using MelvaBex.OnvioClientInterface.Interfaces;
    using MelvaBex.OnvioClientInterface.Repositories.Interfaces;
    using MelvaBex.OnvioClientInterface.Utilities;

    /// <summary>
    /// Core Resource Check Class
    /// </summary>
    public class CoreResourceCheckRepository : BaseRepository, ICoreResourceCheckRepository
    {
        /// <summary>
        /// The Constructor
        /// </summary>
        public CoreResourceCheckRepository(ISettingsProvider settingsProvider, IAuthenticationProvider authenticationProvider, IHttpHelper httpHelper)
            : base(settingsProvider, authenticationProvider, httpHelper)
        {
        }

        /// <summary>
        /// Checking a resource
        /// </summary>
        /// <returns>Status</returns>
        public StatusV1Dto Get()
        {
            // An empty argument map is passed because the CoreResourceCheckV1Get template is used
            // without substitutions. Nothing needs validating, so there are no preconditions.
            var url = UrlBuilder.GetUrlFromAttribute(this.SettingsProvider.OnvioRootUrl, OnvioServiceUrl.CoreResourceCheckV1Get, new Dictionary<string, string>());
            // A GET with a null body. Whatever status the service reports is returned to the
            // caller unchanged.
            return this.CallWebApiAndAuthenticateIfNecessary<StatusV1Dto>(url, HttpMethod.Get, null);
        }
    }
}
