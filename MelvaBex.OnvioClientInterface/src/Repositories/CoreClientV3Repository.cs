/*
 * Wraps the Onvio client endpoints. Each public method checks its arguments and builds a URL from
 * SettingsProvider.OnvioRootUrl, an OnvioServiceUrl value and a map of brace-wrapped placeholder
 * tokens. It serializes any body with Newtonsoft.Json and passes URL, verb and body to the
 * inherited CallWebApiAndAuthenticateIfNecessary, returning that call's typed result. The code
 * search gets its request body from the private GetBody. Send is a single entry point that
 * validates once and then routes a verb to the virtual Post or Put.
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
    /// Core Client V3 Class
    /// </summary>
    public class CoreClientV3Repository : BaseRepository, ICoreClientV3Repository
    {
        /// <summary>
        /// The Constructor
        /// </summary>
        public CoreClientV3Repository(ISettingsProvider settingsProvider, IAuthenticationProvider authenticationProvider, IHttpHelper httpHelper)
            : base(settingsProvider, authenticationProvider, httpHelper)
        {
        }

        /// <summary>
        /// Searches a client by its client code
        /// </summary>
        public PagedItemsDto<ClientWithExpansionV3Dto> SearchByClientCodeWithPost(string companyId, string clientCode)
        {
            /* Preconditions */
            if (string.IsNullOrEmpty(companyId))
            {
                // IsNullOrEmpty rejects an empty string as well as null, and both cases surface as
                // ArgumentNullException. Callers catching by exception type therefore see the same
                // exception for either.
                throw new ArgumentNullException(nameof(companyId));
            }

            if (string.IsNullOrEmpty(clientCode))
            {
                throw new ArgumentNullException(nameof(clientCode));
            }

            /* Method */
            var postRequest = this.GetBody(clientCode);
            // The key is the literal token including braces. This method spells it '{companyId}',
            // while Post and Put use '{CompanyId}', so keep each key exactly as it stands for the
            // template it is paired with.
            var urlArguments = new Dictionary<string, string> { { "{companyId}", companyId } };
            var url = UrlBuilder.GetUrlFromAttribute(this.SettingsProvider.OnvioRootUrl, OnvioServiceUrl.ClientV3PostSearch, urlArguments);

            // The outgoing body is the serialized PostRequestDto. Its Filter field already holds a
            // JSON string, so the filter travels as a string nested inside the outer JSON object
            // rather than as a nested object.
            return this.CallWebApiAndAuthenticateIfNecessary<PagedItemsDto<ClientWithExpansionV3Dto>>(url, HttpMethod.Post, JsonConvert.SerializeObject(postRequest));
        }

        /// <summary>
        /// Builds a search body holding one equality filter on the clientCode field. For example,
        /// clientCode 'A1' yields the single item By 'clientCode', Op 'EQ', Value 'A1'.
        /// </summary>
        private PostRequestDto GetBody(string clientCode)
        {
            var filter = new FilterItemRequest
            {
                By = "clientCode",
                Op = "EQ",
                Value = clientCode
            };

            // Items takes an array, hence the ToArray. Any further FilterItemRequest added to this
            // list lands in the same group.
            FilterGroupRequest filterGroupRequest = new FilterGroupRequest
            {
                Items = new List<FilterItemRequest> { filter }.ToArray()
            };

            // Only one page is asked for: up to 1000 items at page index 1, start index 1.
            // SearchByClientCodeWithPost makes no follow-up request, so if more than 1000 clients
            // match, only the first page the service returns reaches the caller.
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
        /// Creates a new client
        /// </summary>
        public virtual ClientV3Dto Post(string companyId, ClientV3Dto clientV3Dto)
        {
            /* Preconditions */
            if (string.IsNullOrEmpty(companyId))
            {
                throw new ArgumentNullException(nameof(companyId));
            }

            if (clientV3Dto == null)
            {
                throw new ArgumentNullException(nameof(clientV3Dto));
            }

            /* Method */
            var urlArguments = new Dictionary<string, string> { { "{CompanyId}", companyId } };
            // The result is the OnvioServiceUrl.ClientV3Post template under the configured root,
            // with the company id filled in. The DTO is sent whole as the request body.
            var url = UrlBuilder.GetUrlFromAttribute(this.SettingsProvider.OnvioRootUrl, OnvioServiceUrl.ClientV3Post, urlArguments);
            return this.CallWebApiAndAuthenticateIfNecessary<ClientV3Dto>(url, HttpMethod.Post, JsonConvert.SerializeObject(clientV3Dto));
        }

        /// <summary>
        /// Edits a client
        /// </summary>
        public virtual ClientV3Dto Put(string companyId, string clientId, ClientV3Dto clientV3Dto)
        {
            /* Preconditions */
            if (string.IsNullOrEmpty(companyId))
            {
                throw new ArgumentNullException(nameof(companyId));
            }

            if (string.IsNullOrEmpty(clientId))
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            if (clientV3Dto == null)
            {
                throw new ArgumentNullException(nameof(clientV3Dto));
            }

            /* Method */
            var urlArguments = new Dictionary<string, string> { { "{CompanyId}", companyId }, { "{ClientId}", clientId } };
            var url = UrlBuilder.GetUrlFromAttribute(this.SettingsProvider.OnvioRootUrl, OnvioServiceUrl.ClientV3Put, urlArguments);
            // clientId only selects the record through the URL. The new values come entirely from
            // clientV3Dto, serialized as the PUT body.
            return this.CallWebApiAndAuthenticateIfNecessary<ClientV3Dto>(url, HttpMethod.Put, JsonConvert.SerializeObject(clientV3Dto));
        }

        /// <summary>
        /// Gets the method strategy
        /// </summary>
        public ClientV3Dto Send(HttpMethod httpMethod, string companyId, string clientId, ClientV3Dto clientV3Dto)
        {
            /* Preconditions */
            if (httpMethod == null)
            {
                // The checks run in this order, so a null verb is reported before any other bad
                // argument.
                throw new ArgumentNullException(nameof(httpMethod));
            }

            if (string.IsNullOrEmpty(companyId))
            {
                throw new ArgumentNullException(nameof(companyId));
            }

            // clientId is required only for Put. For Post it may be null or empty, because Post
            // builds its URL from companyId alone.
            if (httpMethod == HttpMethod.Put)
            {
                if (string.IsNullOrEmpty(clientId))
                {
                    throw new ArgumentNullException(nameof(clientId));
                }
            }

            // This check runs before dispatch. An unsupported verb such as Delete with a null DTO
            // therefore throws ArgumentNullException, not NotSupportedException.
            if (clientV3Dto == null)
            {
                throw new ArgumentNullException(nameof(clientV3Dto));
            }

            /* Method */
            ClientV3Dto retValue = null;

            // HttpMethod's equality operator compares method names, so a separately constructed
            // HttpMethod with the same name also matches. Dispatch goes through this.Post and
            // this.Put, which are virtual, so a subclass override is what Send actually runs.
            if (httpMethod == HttpMethod.Post)
            {
                retValue = this.Post(companyId, clientV3Dto);
            }
            else if (httpMethod == HttpMethod.Put)
            {
                retValue = this.Put(companyId, clientId, clientV3Dto);
            }
            else
            {
                // Any verb other than Post or Put ends here, but only after every argument check
                // above has passed.
                throw new NotSupportedException();
            }

            return retValue;
        }
    }
}
