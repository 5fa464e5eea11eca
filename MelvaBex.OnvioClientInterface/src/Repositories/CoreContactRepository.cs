/*
 * Wraps the Onvio contact endpoints for one company. Get looks up a single contact by id through a
 * POST search, whose filter body comes from the private GetBody, and returns the first match. Post
 * and Put send a ContactV7Dto as JSON. ClientAccessPut issues a PUT with an empty body for a
 * contact. Send validates once and routes a verb to Post or Put. Every call builds its URL with
 * UrlBuilder from SettingsProvider.OnvioRootUrl and brace-wrapped placeholders, then goes through
 * the inherited CallWebApiAndAuthenticateIfNecessary.
 */
namespace MelvaBex.OnvioClientInterface.Repositories
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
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
    /// Core Contact Class
    /// </summary>
    public class CoreContactRepository : BaseRepository, ICoreContactRepository
    {
        /// <summary>
        /// The Constructor
        /// </summary>
        public CoreContactRepository(ISettingsProvider settingsProvider, IAuthenticationProvider authenticationProvider, IHttpHelper httpHelper)
            : base(settingsProvider, authenticationProvider, httpHelper)
        {
        }

        /// <summary>
        /// Gets the Conact
        /// </summary>
        public ContactV7Dto Get(string companyId, string contactId)
        {
            /* Preconditions */
            if (string.IsNullOrEmpty(companyId))
            {
                // IsNullOrEmpty rejects empty strings as well, still as ArgumentNullException.
                throw new ArgumentNullException(nameof(companyId));
            }

            if (string.IsNullOrEmpty(contactId))
            {
                throw new ArgumentNullException(nameof(contactId));
            }

            // Only the company goes into the URL. The contact id is not a path segment here but
            // travels inside the search filter built below.
            var urlArguments = new Dictionary<string, string> { { "{CompanyId}", companyId } };
            var url = UrlBuilder.GetUrlFromAttribute(this.SettingsProvider.OnvioRootUrl, OnvioServiceUrl.ContactV7PostSearch, urlArguments);
            // Example: contactId 'k1' produces a body filtering contact.Id EQ 'k1', with one page
            // of up to 1000 items.
            var postRequestDto = this.GetBody(contactId);
            var pagedItems = this.CallWebApiAndAuthenticateIfNecessary<PagedItemsDto<ContactV7Dto>>(url, HttpMethod.Post, JsonConvert.SerializeObject(postRequestDto));
            // The search returns a page. The first item is taken, or null when the page has no
            // items, so callers must handle a null contact. Further matches, if any, are ignored.
            return pagedItems.Items.FirstOrDefault();
        }

        /// <summary>
        /// Builds a one-item equality filter on the 'contact.Id' field. The filter group is
        /// serialized to a JSON string and placed in Filter, so it travels as a string inside the
        /// outer request JSON.
        /// </summary>
        private PostRequestDto GetBody(string contactId)
        {
            var filter = new FilterItemRequest
            {
                By = "contact.Id",
                Op = "EQ",
                Value = contactId
            };

            FilterGroupRequest filterGroupRequest = new FilterGroupRequest
            {
                Items = new List<FilterItemRequest> { filter }.ToArray()
            };

            // The paging values ask for the first page only, at up to 1000 items starting at index
            // 1. Get relies on the first item alone.
            return new PostRequestDto()
            {
                FilterSearchSortRequest = new FilterSearchSortRequest()
                {
                    Filter = JsonConvert.SerializeObject(filterGroupRequest)
                },
                PagingDataRequest = new PagingDataRequest()
                {
                    ItemsPerPage = 1000,
                    PageIndex = 1,
                    StartIndex = 1
                }
            };
        }

        /// <summary>
        /// Creates a new contact
        /// </summary>
        /// <param name="companyId">the company Id</param>
        /// <param name="contactV7Dto">the contact v7</param>
        /// <returns>the newly created contact</returns>
        public ContactV7Dto Post(string companyId, ContactV7Dto contactV7Dto)
        {
            /* Preconditions */
            if (string.IsNullOrEmpty(companyId))
            {
                // Post needs only the company because the contact is new. Its identity comes back
                // in the returned DTO.
                throw new ArgumentNullException(nameof(companyId));
            }

            if (contactV7Dto == null)
            {
                throw new ArgumentNullException(nameof(contactV7Dto));
            }

            var urlArguments = new Dictionary<string, string> { { "{CompanyId}", companyId } };
            // The ContactV7Post template receives just '{CompanyId}'. The whole DTO is serialized
            // as the body, and the deserialized response is returned.
            var url = UrlBuilder.GetUrlFromAttribute(this.SettingsProvider.OnvioRootUrl, OnvioServiceUrl.ContactV7Post, urlArguments);
            return this.CallWebApiAndAuthenticateIfNecessary<ContactV7Dto>(url, HttpMethod.Post, JsonConvert.SerializeObject(contactV7Dto));
        }

        /// <summary>
        /// Edits a contact
        /// </summary>
        /// <param name="companyId">the company Id</param>
        /// <param name="contactId">the contact Id</param>
        /// <param name="contactV7Dto">the contact v7</param>
        /// <returns>the edited contact</returns>
        public ContactV7Dto Put(string companyId, string contactId, ContactV7Dto contactV7Dto)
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

            if (contactV7Dto == null)
            {
                throw new ArgumentNullException(nameof(contactV7Dto));
            }

            var urlArguments = new Dictionary<string, string> { { "{CompanyId}", companyId }, { "{ContactId}", contactId } };
            // Both company and contact fill the ContactV7Put template. contactId picks the record,
            // and contactV7Dto supplies the replacement values.
            var url = UrlBuilder.GetUrlFromAttribute(this.SettingsProvider.OnvioRootUrl, OnvioServiceUrl.ContactV7Put, urlArguments);
            return this.CallWebApiAndAuthenticateIfNecessary<ContactV7Dto>(url, HttpMethod.Put, JsonConvert.SerializeObject(contactV7Dto));
        }

        /// <summary>
        /// Put contact Access In Client
        /// </summary>
        /// <param name="companyId">company Id</param>
        /// <param name="contactId">contact Id</param>
        /// <returns>Generic information for the Client Access request.</returns>
        public ClientAccessResultV1Dto ClientAccessPut(string companyId, string contactId)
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

            // The same two placeholders as Put, but mapped onto the ClientAccessPut template.
            var urlArguments = new Dictionary<string, string> { { "{CompanyId}", companyId }, { "{ContactId}", contactId } };
            var url = UrlBuilder.GetUrlFromAttribute(this.SettingsProvider.OnvioRootUrl, OnvioServiceUrl.ClientAccessPut, urlArguments);
            // The body is string.Empty rather than null: the endpoint takes no payload, and the
            // result is read as a ClientAccessResultV1Dto.
            return this.CallWebApiAndAuthenticateIfNecessary<ClientAccessResultV1Dto>(url, HttpMethod.Put, string.Empty);
        }

        /// <summary>
        /// Gets the method strategy
        /// </summary>
        /// <param name="httpMethod">The http method</param>
        /// <param name="companyId">The company id</param>
        /// <param name="contactId">The contact id</param>
        /// <param name="contactV7Dto">the contact v7</param>
        /// <returns>the contact</returns>
        public ContactV7Dto Send(HttpMethod httpMethod, string companyId, string contactId, ContactV7Dto contactV7Dto)
        {
            /* Preconditions */
            if (httpMethod == null)
            {
                // The verb is checked first, so a null method is reported before any other
                // argument.
                throw new ArgumentNullException(nameof(httpMethod));
            }

            if (string.IsNullOrEmpty(companyId))
            {
                throw new ArgumentNullException(nameof(companyId));
            }

            // contactId matters only for Put, where it fills the path. On the Post route it is
            // never used, so it may be null or empty.
            if (httpMethod == HttpMethod.Put)
            {
                if (string.IsNullOrEmpty(contactId))
                {
                    throw new ArgumentNullException(nameof(contactId));
                }
            }

            // Validated before dispatch, so a null DTO with an unsupported verb throws
            // ArgumentNullException rather than NotSupportedException.
            if (contactV7Dto == null)
            {
                throw new ArgumentNullException(nameof(contactV7Dto));
            }

            /* Method */
            ContactV7Dto retValue = null;

            // HttpMethod equality compares method names. Unlike the client and relationship
            // classes, Post and Put here are not virtual, so Send always runs these exact
            // implementations.
            if (httpMethod == HttpMethod.Post)
            {
                retValue = this.Post(companyId, contactV7Dto);
            }
            else if (httpMethod == HttpMethod.Put)
            {
                retValue = this.Put(companyId, contactId, contactV7Dto);
            }
            else
            {
                // Reached for any verb other than Post or Put, only after all arguments have
                // passed validation.
                throw new NotSupportedException();
            }

            return retValue;
        }
    }
}
