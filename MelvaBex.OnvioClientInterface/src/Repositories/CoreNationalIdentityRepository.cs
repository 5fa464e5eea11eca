/*
 * Reads and replaces national identity entries of one contact in a company through the Onvio
 * service. Both methods check their arguments and fill brace-wrapped lower-camel-case placeholders
 * in an OnvioServiceUrl template under SettingsProvider.OnvioRootUrl. They then return the typed
 * result of the inherited CallWebApiAndAuthenticateIfNecessary.
 */
namespace MelvaBex.OnvioClientInterface.Repositories
{
    using System;
    using System.Collections.Generic;
    using System.Net.Http;
    using MelvaBex.CoreServices.Web.Models;
    using MelvaBex.OnvioClientInterface.Enumerations;
    using MelvaBex.OnvioClientInterface.Interfaces;
    using MelvaBex.OnvioClientInterface.Repositories.Interfaces;
    using MelvaBex.OnvioClientInterface.Utilities;
    using Newtonsoft.Json;

    /// <summary>
    /// Core National Identity Class
    /// </summary>
    public class CoreNationalIdentityRepository : BaseRepository, ICoreNationalIdentityRepository
    {
        /// <summary>
        /// The Constructor
        /// </summary>
        public CoreNationalIdentityRepository(ISettingsProvider settingsProvider, IAuthenticationProvider authenticationProvider, IHttpHelper httpHelper)
            : base(settingsProvider, authenticationProvider, httpHelper)
        {
        }

        /// <summary>
        /// Gets national identity associated with a specific contact
        /// </summary>
        public IList<NationalIdentityV1Dto> Get(string companyId, string contactId)
        {
            /* Preconditions */
            if (string.IsNullOrEmpty(companyId))
            {
                // Empty as well as null identifiers are rejected, both as ArgumentNullException.
                throw new ArgumentNullException(nameof(companyId));
            }

            if (string.IsNullOrEmpty(contactId))
            {
                throw new ArgumentNullException(nameof(contactId));
            }

            /* Method */
            var urlArguments = new Dictionary<string, string> { { "{companyId}", companyId }, { "{contactId}", contactId } };
            // The keys '{companyId}' and '{contactId}' are matched literally against the
            // NationalIdentityV1Get template, so their casing must stay as written.
            var url = UrlBuilder.GetUrlFromAttribute(this.SettingsProvider.OnvioRootUrl, OnvioServiceUrl.NationalIdentityV1Get, urlArguments);
            // A bodiless GET. The response is read as a plain list, not a paged wrapper, so all
            // entries for the contact come back in one call.
            return this.CallWebApiAndAuthenticateIfNecessary<IList<NationalIdentityV1Dto>>(url, HttpMethod.Get, null);
        }

        /// <summary>
        /// Edits national identity
        /// </summary>
        public NationalIdentityV1Dto Put(string companyId, string contactId, string kind, NationalIdentityV1Dto nationalIdentityV1Dto)
        {
            /* Preconditions */
            if (string.IsNullOrEmpty(companyId))
            {
                throw new ArgumentNullException(nameof(companyId));
            }

            if (string.IsNullOrEmpty(contactId))
            {
                throw new ArgumentNullException(nameof(contactId));
            }

            // kind is a third path token selecting which identity entry the PUT replaces. An empty
            // kind is rejected before any request is made.
            if (string.IsNullOrEmpty(kind))
            {
                throw new ArgumentNullException(nameof(kind));
            }

            if (nationalIdentityV1Dto == null)
            {
                throw new ArgumentNullException(nameof(nationalIdentityV1Dto));
            }

            /* Method */
            var urlArguments = new Dictionary<string, string> { { "{companyId}", companyId }, { "{contactId}", contactId }, { "{kind}", kind } };
            // For example, company 'c1', contact 'k1' and kind 'x' fill '{companyId}',
            // '{contactId}' and '{kind}' in the NationalIdentityV1Put template.
            var url = UrlBuilder.GetUrlFromAttribute(this.SettingsProvider.OnvioRootUrl, OnvioServiceUrl.NationalIdentityV1Put, urlArguments);
            // The DTO is serialized as the body, and the service's response is returned as a
            // single NationalIdentityV1Dto.
            return this.CallWebApiAndAuthenticateIfNecessary<NationalIdentityV1Dto>(url, HttpMethod.Put, JsonConvert.SerializeObject(nationalIdentityV1Dto));
        }
    }
}
