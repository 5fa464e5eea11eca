/*
 * Wraps the Onvio contact-relationship endpoints for one company and contact. GetAll POSTs a
 * search whose body, built by the private GetBody, carries only an expand value.
 * SearchContactRelationshipSide reads the relationship sides with a bodiless GET. Post and Put
 * send a ContactRelationshipExpansionV4Dto as JSON. Send validates once and routes a verb to the
 * virtual Post or Put. Every call builds its URL with UrlBuilder from
 * SettingsProvider.OnvioRootUrl and brace-wrapped placeholders. It then goes through the inherited
 * CallWebApiAndAuthenticateIfNecessary, whose typed result is returned unchanged.
 */
namespace MelvaBex.OnvioClientInterface.Repositories
{
    using System;
    using System.Collections.Generic;
    using System.Net.Http;
    using MelvaBex.CoreServices.Web.Models;
    using MelvaBex.CoreServices.Web.Models.Common;
    using MelvaBex.OnvioClientInterface.Dtos;
    using MelvaBex.OnvioClientInterface.Enumerations;
    using MelvaBex.OnvioClientInterface.Interfaces;
    using MelvaBex.OnvioClientInterface.Repositories.Interfaces;
    using MelvaBex.OnvioClientInterface.Utilities;
    using Newtonsoft.Json;

    /// <summary>
    /// Core Contact Relationship V3 Class
    /// </summary>
    public class CoreContactRelationshipV3Repository : BaseRepository, ICoreContactRelationshipV3Repository
    {
        /// <summary>
        /// The Constructor
        /// </summary>
        public CoreContactRelationshipV3Repository(ISettingsProvider settingsProvider, IAuthenticationProvider authenticationProvider, IHttpHelper httpHelper)
            : base(settingsProvider, authenticationProvider, httpHelper)
        {
        }

        /// <summary>
        /// Get all contactRelationships
        /// </summary>
        public PagedItemsDto<ContactRelationshipExpansionV4Dto> GetAll(string companyId, string contactId)
        {
            /* Preconditions */
            if (string.IsNullOrEmpty(companyId))
            {
                // Empty strings are rejected here too and reported as ArgumentNullException,
                // matching the null case. The same pattern holds for every string argument in this
                // class.
                throw new ArgumentNullException(nameof(companyId));
            }

            if (string.IsNullOrEmpty(contactId))
            {
                throw new ArgumentNullException(nameof(contactId));
            }

            /* Method */
            var urlArguments = new Dictionary<string, string> { { "{CompanyId}", companyId }, { "{ContactId}", contactId } };

            // The search URL comes from the ContactRelationshipV4Search template. Both company and
            // contact are placed in the path, so the body carries no filter for them.
            var url = UrlBuilder.GetUrlFromAttribute(this.SettingsProvider.OnvioRootUrl, OnvioServiceUrl.ContactRelationshipV4Search, urlArguments);
            // GetAll always asks for the 'contactExpanded' expansion. To get unexpanded results, a
            // caller would need a different path, because the value is fixed here.
            var postRequest = this.GetBody("contactExpanded");
            // The call is a POST even though it reads data, because the search options travel in
            // the JSON body.
            return this.CallWebApiAndAuthenticateIfNecessary<PagedItemsDto<ContactRelationshipExpansionV4Dto>>(url, HttpMethod.Post, JsonConvert.SerializeObject(postRequest));
        }

        /// <summary>
        /// Builds the minimal search body. Only Expand is touched, so paging and any other fields
        /// keep whatever defaults PostRequestV1Dto gives them.
        /// </summary>
        private PostRequestV1Dto GetBody(string expand)
        {
            var postRequest = new PostRequestV1Dto();

            // ContactExpand
            if (!string.IsNullOrEmpty(expand))
            {
                // Expand is set only for a non-empty value. A null or empty argument leaves the
                // property at its default instead of writing an empty string.
                postRequest.Expand = expand;
            }

            return postRequest;
        }

        /// <summary>
        /// Retrieves all Contact Relationship Sides
        /// </summary>
        /// <returns>Contact Relationship Sides list</returns>
        public PagedItemsDto<ContactRelationshipSideV1Dto> SearchContactRelationshipSide(string companyId, string contactId)
        {
            /* Preconditions */
            if (string.IsNullOrEmpty(companyId))
            {
                // Both identifiers are required because both fill path placeholders. A missing one
                // would otherwise leave its token unfilled in the URL.
                throw new ArgumentNullException(nameof(companyId));
            }

            if (string.IsNullOrEmpty(contactId))
            {
                throw new ArgumentNullException(nameof(contactId));
            }

            /* Method */
            var urlArguments = new Dictionary<string, string> { { "{companyId}", companyId }, { "{contactId}", contactId } };
            // These keys are written '{companyId}' and '{contactId}' in lower camel case, unlike
            // '{CompanyId}' and '{ContactId}' elsewhere in this class. Keep each spelling as it
            // stands for its template.
            var url = UrlBuilder.GetUrlFromAttribute(this.SettingsProvider.OnvioRootUrl, OnvioServiceUrl.ContactRelationshipSideV2Get, urlArguments);
            // A GET with a null body. The sides come back as a PagedItemsDto, so callers read them
            // from its Items.
            return this.CallWebApiAndAuthenticateIfNecessary<PagedItemsDto<ContactRelationshipSideV1Dto>>(url, HttpMethod.Get, null);
        }

        /// <summary>
        /// Creates a new contactRelationship
        /// </summary>
        /// <param name="companyId">the company Id</param>
        /// <param name="contactId">the contact Id</param>
        /// <param name="contactRelationshipV4Dto">the contactRelationship v4</param>
        /// <returns>the newly created contactRelationship</returns>
        public virtual ContactRelationshipExpansionV4Dto Post(string companyId, string contactId, ContactRelationshipExpansionV4Dto contactRelationshipV4Dto)
        {
            /* Preconditions */
            if (string.IsNullOrEmpty(companyId))
            {
                // Post needs no relationship id. Only Put addresses an existing relationship,
                // which is why Put has a third path argument.
                throw new ArgumentNullException(nameof(companyId));
            }

            if (string.IsNullOrEmpty(contactId))
            {
                throw new ArgumentNullException(nameof(contactId));
            }

            if (contactRelationshipV4Dto == null)
            {
                throw new ArgumentNullException(nameof(contactRelationshipV4Dto));
            }

            /* Method */
            var urlArguments = new Dictionary<string, string> { { "{CompanyId}", companyId }, { "{ContactId}", contactId } };
            // The ContactRelationshipV4Post template receives company and contact. The
            // relationship itself is the serialized body.
            var url = UrlBuilder.GetUrlFromAttribute(this.SettingsProvider.OnvioRootUrl, OnvioServiceUrl.ContactRelationshipV4Post, urlArguments);
            // The DTO is serialized in full as the POST body. The returned value is the
            // relationship as deserialized from the service response.
            return this.CallWebApiAndAuthenticateIfNecessary<ContactRelationshipExpansionV4Dto>(url, HttpMethod.Post, JsonConvert.SerializeObject(contactRelationshipV4Dto));
        }

        /// <summary>
        /// Edits a contactRelationship
        /// </summary>
        /// <param name="companyId">the company Id</param>
        /// <param name="contactId">the contact Id</param>
        /// <param name="contactRelationshipV4Dto">the contactRelationship v4</param>
        /// <returns>the edited contactRelationship</returns>
        public virtual ContactRelationshipExpansionV4Dto Put(string companyId, string contactId, string contactRelationshipId, ContactRelationshipExpansionV4Dto contactRelationshipV4Dto)
        {
            /* Preconditions */
            if (string.IsNullOrEmpty(companyId))
            {
                // The checks run in argument order, so the first missing value is the one named in
                // the exception.
                throw new ArgumentNullException(nameof(companyId));
            }

            if (string.IsNullOrEmpty(contactId))
            {
                throw new ArgumentNullException(nameof(contactId));
            }

            if (string.IsNullOrEmpty(contactRelationshipId))
            {
                // contactRelationshipId is mandatory here, since it is the third path token
                // selecting which relationship is replaced.
                throw new ArgumentNullException(nameof(contactRelationshipId));
            }

            if (contactRelationshipV4Dto == null)
            {
                throw new ArgumentNullException(nameof(contactRelationshipV4Dto));
            }

            /* Method */
            var urlArguments = new Dictionary<string, string> { { "{CompanyId}", companyId }, { "{ContactId}", contactId }, { "{ContactRelationshipId}", contactRelationshipId } };
            // Three placeholders are filled, for example '{CompanyId}' to 'c1', '{ContactId}' to
            // 'k1' and '{ContactRelationshipId}' to 'r1', for the ContactRelationshipV4Put
            // template.
            var url = UrlBuilder.GetUrlFromAttribute(this.SettingsProvider.OnvioRootUrl, OnvioServiceUrl.ContactRelationshipV4Put, urlArguments);
            return this.CallWebApiAndAuthenticateIfNecessary<ContactRelationshipExpansionV4Dto>(url, HttpMethod.Put, JsonConvert.SerializeObject(contactRelationshipV4Dto));
        }

        /// <summary>
        /// Gets the method strategy
        /// </summary>
        /// <param name="httpMethod">The http method</param>
        /// <param name="companyId">The company id</param>
        /// <param name="contactId">The contact id</param>
        /// <param name="contactRelationshipId">The optional contactRelationshipId</param>
        /// <param name="contactRelationshipV4Dto">the contactRelationship v4</param>
        /// <returns>the contactRelationship</returns>
        public ContactRelationshipExpansionV4Dto Send(HttpMethod httpMethod, string companyId, string contactId, string contactRelationshipId, ContactRelationshipExpansionV4Dto contactRelationshipV4Dto)
        {
            /* Preconditions */
            if (httpMethod == null)
            {
                // The validation order decides which exception wins: verb first, then company,
                // contact, the Put-only relationship id, and finally the DTO.
                throw new ArgumentNullException(nameof(httpMethod));
            }

            if (string.IsNullOrEmpty(companyId))
            {
                throw new ArgumentNullException(nameof(companyId));
            }

            // contactId is required for both Post and Put, because both endpoints carry it in
            // their path.
            if (string.IsNullOrEmpty(contactId))
            {
                throw new ArgumentNullException(nameof(contactId));
            }

            if (httpMethod == HttpMethod.Put)
            {
                // The relationship id is checked only for Put. For Post it may be null or empty
                // and is not passed on.
                if (string.IsNullOrEmpty(contactRelationshipId))
                {
                    throw new ArgumentNullException(nameof(contactRelationshipId));
                }
            }

            if (contactRelationshipV4Dto == null)
            {
                // This check precedes dispatch, so an unsupported verb with a null DTO throws
                // ArgumentNullException rather than NotSupportedException.
                throw new ArgumentNullException(nameof(contactRelationshipV4Dto));
            }

            /* Method */
            ContactRelationshipExpansionV4Dto retValue = null;

            // Calls go through the virtual Post and Put, so a subclass override is what Send
            // executes. The verbs are matched by HttpMethod's equality operator, which compares
            // method names.
            if (httpMethod == HttpMethod.Post)
            {
                retValue = this.Post(companyId, contactId, contactRelationshipV4Dto);
            }
            else if (httpMethod == HttpMethod.Put)
            {
                retValue = this.Put(companyId, contactId, contactRelationshipId, contactRelationshipV4Dto);
            }
            else
            {
                // Any verb other than Post or Put, such as Get or Delete, is rejected here after
                // validation.
                throw new NotSupportedException();
            }

            return retValue;
        }
    }
}
