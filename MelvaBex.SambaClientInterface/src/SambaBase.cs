/*
 * Calls the Samba service over HTTP, resolving session data and a long token for the current
 * LinkedAccountId before most requests. Public calls first run TryCredentials, which makes sure
 * the shared SambaCredentials store has an entry for LinkedAccountId, builds an OnvioDms service
 * with this instance's proxy settings, and loads SessionBindings. Loading the bindings renews the
 * credentials when the server rejects the stored token, or when this instance has not yet
 * requested its account token. Later steps read the routing table, company id and application
 * configuration from SessionBindings and send the stored token in a UDSLongToken Authorization
 * header. GetValidateToken is another way in: it loads the bindings from a token the caller
 * supplies and reports the outcome as status strings. The mapping methods use InternalBaseRoute
 * and send no Authorization header.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using MelvaBex.OnvioClientInterface.Attributes;
using MelvaBex.OnvioClientInterface.Domain.Facades;
using MelvaBex.SambaClientInterface.Dtos;
using MelvaBex.SambaClientInterface.Enumerations;
using MelvaBex.SambaClientInterface.Resources;
using MelvaBex.SambaClientInterface.Shared;
using Newtonsoft.Json;
using MelvaBex.OnvioClientInterface.Enumerations;

namespace MelvaBex.SambaClientInterface
{
    public class SambaBase
    {
        #region Variables
        /// <summary>
        /// Returned by GetValidateToken when credentials are not to be used and the token passed in
        /// is null or whitespace.
        /// </summary>
        public const string k_TOKEN_NEEDED = "TOKEN_NEEDED";
        /// <summary>
        /// Returned when the session-bindings call made with a caller-supplied token answers 401,
        /// 403 or 500.
        /// </summary>
        public const string k_INVALID_TOKEN = "INVALID_TOKEN";

        /// <summary>
        /// Rebuilt on every TryCredentials or GetValidateToken call from BaseRoute and the current
        /// proxy properties, so proxy changes take effect on the next call.
        /// </summary>
        private SambaSettingsProvider ssp;
        #endregion

        #region Proxy
        /// <summary>
        /// Use proxy
        /// </summary>
        public bool UseProxy { get; set; }

        /// <summary>
        /// Read only when UseProxy is true; when it is null, GetHttpClient falls back to the system
        /// proxy.
        /// </summary>
        public Uri ProxyUri { get; set; }
        public string ProxyUserName { get; set; }
        /// <summary>
        /// Proxy credentials are attached only when ProxyUserName or this password is non-empty.
        /// </summary>
        public string ProxyUserPassword { get; set; }
        #endregion

        #region Properties    
        /// <summary>
        /// Created in the constructor and used by GetLinkedAccountsByCompany to build a URI from a
        /// routing-table entry and the session bindings.
        /// </summary>
        private UriHelper UriHelper { get; set; }
        /// <summary>
        /// Key into SambaCredentials.Instance.UserToken, so instances with the same value share one
        /// token entry; a value made only of whitespace skips the account-specific token request in
        /// GetSessionBindings.
        /// </summary>
        public string LinkedAccountId { get; set; } = string.Empty;
        /// <summary>
        /// Read from the host's appSettings key SambaServer when the instance is created; the
        /// security and E-Financial URIs are built by appending paths to it.
        /// </summary>
        public string BaseRoute = ConfigurationManager.AppSettings["SambaServer"];
        /// <summary>
        /// Must be set by the caller before GetToken, VerifyMapping or GenerateMapping, which build
        /// their URIs from it.
        /// </summary>
        public string InternalBaseRoute { get; set; }
        /// <summary>
        /// Starts false on each instance and is set only after an account-specific token is
        /// requested. Until then GetSessionBindings renews credentials even when the stored token
        /// works, and with an empty LinkedAccountId every call renews.
        /// </summary>
        private bool LinkedAccountIdTokenCreated { get; set; }

        /// <summary>
        /// The session setted with the Authorization headers to call the services.
        /// </summary>
        public string Token { get; set; }

        public bool IsEcosystem { get; set; }

        /// <summary>
        /// Null until TryCredentials or GetValidateToken succeeds; members that read the routing
        /// table or company id depend on that call running first.
        /// </summary>
        protected SessionBindings SessionBindings { get; set; }
        #endregion
        #region Constructors
        /// <summary>
        /// ServicePointManager is process-wide, so assigning Tls12 here replaces any protocol
        /// choice made elsewhere in the process whenever an instance is created.
        /// </summary>
        public SambaBase()
        {
            //At the date of change, the server is deprecating the use of TLS 1.0. In order to call the Samba API, we must indicate that we are using TLS 1.2.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            // Reads the configuration file that belongs to this assembly. If that file has no
            // appSettings entries, the host application's Language setting is used instead; if it
            // has entries but no Language, no language is set.
            var configuration = ConfigurationManager.OpenExeConfiguration(System.Reflection.Assembly.GetExecutingAssembly().Location);
            var section = (System.Configuration.AppSettingsSection)(configuration.GetSection("appSettings"));

            #region set custom language
            // For example, an assembly config with entries but no Language gives null through
            // ?.Value, so the culture is left as it was.
            var language = section.Settings.Count == 0 ? ConfigurationManager.AppSettings["Language"] : section.Settings["Language"]?.Value;

            if (!string.IsNullOrWhiteSpace(language))
            {
                // An unknown culture name makes CultureInfo throw, and the constructor fails with
                // it.
                var culture = new CultureInfo(language);
                // Only the constructing thread's UI culture changes; work on other threads keeps
                // its own.
                System.Threading.Thread.CurrentThread.CurrentUICulture = culture;
                // The resource culture is static, so it applies to every instance, not just this
                // one.
                Resources.Resources.Culture = culture;
            }
            #endregion

            UriHelper = new UriHelper();
            Spire.License.LicenseProvider.SetLicenseKey("YOUR_SPIRE_LICENSE_KEY");
        }
        #endregion

        #region General

        /// <summary>
        /// Returns true only when the owner contact of the company's main record has the same id as
        /// the ContactId entry of the application configuration; any exception, including
        /// credential or routing failures, yields false.
        /// </summary>
        public async Task<bool> IsCompany()
        {
            try
            {
                TryCredentials();
                // Uses the CoreServices entry of the routing table; a missing key throws and the
                // catch below turns that into false.
                var uri = new Uri($"{SessionBindings.RoutingTable["CoreServices"]}/v3/companies/{SessionBindings.CompanyId}/main");
                using (var httpClient = GetHttpClient(uri))
                {
                    httpClient.DefaultRequestHeaders.Accept.Clear();
                    httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("UDSLongToken", SambaCredentials.Instance.UserToken[LinkedAccountId]?.LongToken);
                    // The status code is not checked, so an error body is parsed too; a body with
                    // no owner contact ends in the catch and returns false.
                    var response = await httpClient.GetAsync(uri).Result.Content.ReadAsStringAsync();

                    var result = JsonConvert.DeserializeObject<CompanyMain>(response);

                    // Ordinal, case-sensitive string comparison of the two ids.
                    if (result.OwnerContact.Id == SessionBindings.ApplicationConfiguration["ContactId"])
                    {
                        return true;
                    }
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Gets a sso token.
        /// </summary>
        /// <param name="vertical">Vertical example: (Vertical.Workbench, Vertical.Rheo, etc)</param>
        /// <param name="path">Example: #/General/SummaryPage</param>
        /// <returns></returns>
        public async Task<string> GetUrlWithSsoToken(VerticalName vertical, string path)
        {
            // Unlike IsCompany, failures here propagate to the caller.
            TryCredentials();
            var uri = new Uri($"{SessionBindings.RoutingTable["SecurityServices"]}/v1/sso");
            using (var httpClient = GetHttpClient(uri))
            {
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("UDSLongToken", SambaCredentials.Instance.UserToken[LinkedAccountId]?.LongToken);
                // The vertical is sent as the text of its TextAttribute, not as the enum member
                // name.
                var xJson = JsonConvert.SerializeObject(new SsoTokenModelV1Dto
                {
                    Vertical = vertical.GetAttribute<TextAttribute>().Text,
                    Path = path
                });

                HttpResponseMessage response = null;
                using (var jsonData = new StringContent(xJson, Encoding.UTF8, "application/json"))
                {
                    // The request content is disposed as soon as the post completes; the response
                    // object stays in use below.
                    response = await httpClient.PostAsync(uri, jsonData);
                }

                // A non-success status throws HttpRequestException before the body is read.
                response.EnsureSuccessStatusCode();
                var result = JsonConvert.DeserializeObject<SsoTokenResponseV1Dto>(await response.Content.ReadAsStringAsync());
                return result.Url;
            }
        }

        public IList<AccountV1Dto> GetLinkedAccountsByCompany()
        {
            TryCredentials();
            // The URI comes from the ProfileServices routing entry and the AccountsV1 path,
            // resolved against the session bindings just loaded.
            var uri = UriHelper.GetUri(RoutingTableEntry.ProfileServices, ProfileServicesExternalServiceUrl.AccountsV1, SessionBindings);
            using (var httpClient = GetHttpClient(uri))
            {
                httpClient.DefaultRequestHeaders.Accept.Clear();
                // Both the Accept value and the Authorization scheme are taken from TextAttribute
                // values on HeaderType.
                httpClient.DefaultRequestHeaders.Accept
                        .Add(new MediaTypeWithQualityHeaderValue(HeaderType.ApplicationJson.GetAttribute<TextAttribute>().Text));//ACCEPT header
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(HeaderType.UDSLongToken.GetAttribute<TextAttribute>().Text, SambaCredentials.Instance.UserToken[LinkedAccountId]?.LongToken);
                HttpResponseMessage response = httpClient.GetAsync(uri).Result;

                response.EnsureSuccessStatusCode();
                return JsonConvert.DeserializeObject<IList<AccountV1Dto>>(response.Content.ReadAsStringAsync().Result);
            }
        }

        #region Tokens
        /// <summary>
        /// Must run before any call that reads SessionBindings; it refreshes them on each call.
        /// Subclasses may override it.
        /// </summary>
        protected virtual void TryCredentials()
        {
            // The entry has to exist before the indexer below reads it, or a KeyNotFoundException
            // is thrown.
            if (!SambaCredentials.Instance.UserToken.ContainsKey(LinkedAccountId))
                SambaCredentials.Instance.UserToken.Add(LinkedAccountId, new SambaTokenStorage());

            ssp = new SambaSettingsProvider(BaseRoute)
            {
                ProxyUri = this.ProxyUri,
                UseProxy = this.UseProxy,
                ProxyUserName = this.ProxyUserName,
                ProxyUserPassword = this.ProxyUserPassword
            };
            // The password is handed over as a delegate over the shared store, not as a copied
            // string.
            IOnvioDms service = OnvioDms.CreateInstance(SambaCredentials.Instance.UserEmail, () => SambaCredentials.Instance.UserPass, ssp, SambaCredentials.Instance.UserToken[LinkedAccountId]);
            GetSessionBindings(service);
        }

        /// <summary>
        /// Asks the internal mapping service for a child-company session token and returns the body
        /// text; HTTP failures propagate.
        /// </summary>
        public string GetToken(string parentCompanyId, string clientId)
        {
            try
            {
                var uri = new Uri(InternalBaseRoute + "/api/internalcompanymapping/v1/sessions/child-company/parent-company-id/" + parentCompanyId + "/client-id/" + clientId);

                string response = null;
                using (var httpClient = GetHttpClient(uri))
                {
                    httpClient.DefaultRequestHeaders.Accept.Clear();
                    httpClient.DefaultRequestHeaders.Accept
                            .Add(new MediaTypeWithQualityHeaderValue("application/json"));//ACCEPT header

                    string xJson = "";

                    HttpResponseMessage result = null;
                    using (var jsonData = new StringContent(xJson, Encoding.UTF8, "application/json"))
                    {
                        // The HTTP method is whatever Utilities maps OperationType.Create to, sent
                        // with an empty JSON body.
                        using (var request = new HttpRequestMessage(Shared.Utilities.GetServiceMethod(OperationType.Create), uri))
                        {
                            request.Content = jsonData;
                            result = httpClient.SendAsync(request).Result;
                        }
                    }

                    result.EnsureSuccessStatusCode();
                    response = result.Content.ReadAsStringAsync().Result;
                    // Removes every double quote, so a JSON string body "abc" comes back as abc.
                    response = response.Replace("\"", "");
                }

                return response;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns "OK", k_TOKEN_NEEDED or k_INVALID_TOKEN. When useCredentials is true the token
        /// argument is ignored and the stored credentials are used.
        /// </summary>
        protected virtual string GetValidateToken(bool useCredentials, string token)
        {
            // For example, useCredentials false with token "  " returns k_TOKEN_NEEDED without any
            // network call.
            if (!useCredentials && string.IsNullOrWhiteSpace(token))
                return k_TOKEN_NEEDED;

            //if there is no entry for the linked account, create one in the dictionary
            if (!SambaCredentials.Instance.UserToken.ContainsKey(LinkedAccountId))
                SambaCredentials.Instance.UserToken.Add(LinkedAccountId, new SambaTokenStorage());

            ssp = new SambaSettingsProvider(BaseRoute)
            {
                ProxyUri = this.ProxyUri,
                UseProxy = this.UseProxy,
                ProxyUserName = this.ProxyUserName,
                ProxyUserPassword = this.ProxyUserPassword
            };
            if (useCredentials)
            {
                var service = OnvioDms.CreateInstance(SambaCredentials.Instance.UserEmail, () => SambaCredentials.Instance.UserPass, ssp, SambaCredentials.Instance.UserToken[LinkedAccountId]);
                GetSessionBindings(service);
                return "OK";
            }
            else
                return GetSessionBindingsWithToken(token);
        }

        /// <summary>
        /// Loads SessionBindings with the given token without storing it in SambaCredentials, so a
        /// later TryCredentials replaces these bindings.
        /// </summary>
        private string GetSessionBindingsWithToken(string udsLongToken)
        {
            // Built from BaseRoute because no routing table is available before the bindings are
            // loaded.
            var uri = new Uri(BaseRoute + "/api/security/v1/session-bindings");
            using (var httpClient = GetHttpClient(uri))
            {
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("UDSLongToken", udsLongToken);
                var response = httpClient.GetAsync(uri).Result;

                // Only these three codes map to k_INVALID_TOKEN; any other failure status throws
                // at the next check.
                if (response.StatusCode == HttpStatusCode.Unauthorized || response.StatusCode == HttpStatusCode.Forbidden || response.StatusCode == HttpStatusCode.InternalServerError)
                    return k_INVALID_TOKEN;

                response.EnsureSuccessStatusCode();
                this.SessionBindings = JsonConvert.DeserializeObject<SessionBindings>(response.Content.ReadAsStringAsync().Result);

                return "OK";
            }
        }
        #endregion

        /// <summary>
        /// Returns "NEED_MAPPING" when the body is empty or the word null, and "OK" for any other
        /// body; HTTP failures propagate.
        /// </summary>
        public string VerifyMapping(string parentCompanyId, string clientId)
        {
            try
            {
                var uri = new Uri(InternalBaseRoute + "/api/internalcompanymapping/v1/mapping/parentCompany/" + parentCompanyId + "/client/" + clientId);

                string response = null;
                using (var httpClient = GetHttpClient(uri))
                {
                    httpClient.DefaultRequestHeaders.Accept.Clear();
                    httpClient.DefaultRequestHeaders.Accept
                                  .Add(new MediaTypeWithQualityHeaderValue("application/json"));//ACCEPT header
                    HttpResponseMessage result = httpClient.GetAsync(uri).Result;
                    result.EnsureSuccessStatusCode();
                    response = result.Content.ReadAsStringAsync().Result;
                    // The null check runs first, so ToLower is never called on null; a body of
                    // "NULL" also counts as no mapping.
                    if (response == null || response.ToLower() == "null" || string.IsNullOrEmpty(response)) return "NEED_MAPPING";
                    else return "OK";
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Posts the caller's JSON unchanged to the v2 mapping endpoint and returns the raw
        /// response body.
        /// </summary>
        public string GenerateMapping(string xJson)
        {
            try
            {
                var uri = new Uri(InternalBaseRoute + "/api/internalcompanymapping/v2/mapping");
                string response = null;
                using (var httpClient = GetHttpClient(uri))
                {
                    httpClient.DefaultRequestHeaders.Accept.Clear();
                    httpClient.DefaultRequestHeaders.Accept
                                  .Add(new MediaTypeWithQualityHeaderValue("application/json"));//ACCEPT header

                    HttpResponseMessage result = null;
                    using (var jsonData = new StringContent(xJson, Encoding.UTF8, "application/json"))
                    {
                        using (var request = new HttpRequestMessage(HttpMethod.Post, uri))
                        {
                            request.Content = jsonData;
                            result = httpClient.SendAsync(request).Result;
                        }
                    }

                    result.EnsureSuccessStatusCode();
                    response = result.Content.ReadAsStringAsync().Result;
                }

                return response;
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Uses a plain HttpClient with none of the proxy settings. Only HttpRequestException is
        /// turned into a console message and a null result; other exception types propagate.
        /// </summary>
        static async Task<string> CallApiAsync(string apiUrl)
        {
            using (var httpClient = new HttpClient())
            {
                try
                {
                    var response = await httpClient.GetAsync(apiUrl);
                    response.EnsureSuccessStatusCode();

                    return await response.Content.ReadAsStringAsync();
                }
                catch (HttpRequestException e)
                {
                    Console.WriteLine($"Error al llamar a la API: {e.Message}");
                    return null;
                }
            }
        }

        /// <summary>
        /// Tries the stored token first. If the server answers 401, 403 or 500, or this instance
        /// has not yet requested its account token, it renews credentials and retries once; a
        /// second failure throws.
        /// </summary>
        private void GetSessionBindings(IOnvioDms service)
        {
            var uri = new Uri(BaseRoute + "/api/security/v1/session-bindings");
            using (var httpClient = GetHttpClient(uri))
            {
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("UDSLongToken", SambaCredentials.Instance.UserToken[LinkedAccountId]?.LongToken);
                var response = httpClient.GetAsync(uri).Result;

                if (response.StatusCode == HttpStatusCode.Unauthorized || response.StatusCode == HttpStatusCode.Forbidden || response.StatusCode == HttpStatusCode.InternalServerError || !LinkedAccountIdTokenCreated)
                {
                    // Renews the general user credentials before any account-specific token is
                    // requested.
                    service.TryCredentials();
                    // The account-specific token is requested only when LinkedAccountId contains
                    // non-whitespace characters, and only then is the flag set.
                    if(!string.IsNullOrEmpty(LinkedAccountId) && !string.IsNullOrWhiteSpace(LinkedAccountId))
                    {
                        service.TryCredentialsByAccountId(LinkedAccountId);
                        LinkedAccountIdTokenCreated = true;
                    }
                    httpClient.DefaultRequestHeaders.Accept.Clear();
                    // The header is rebuilt from the store entry, so the retry sends whatever
                    // token it holds after the credential calls.
                    httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("UDSLongToken", SambaCredentials.Instance.UserToken[LinkedAccountId]?.LongToken);
                    response = httpClient.GetAsync(uri).Result;
                    response.EnsureSuccessStatusCode();
                }
                else
                {
                    response.EnsureSuccessStatusCode();
                }
                // Replaces any bindings loaded earlier, including those from
                // GetSessionBindingsWithToken.
                this.SessionBindings = JsonConvert.DeserializeObject<SessionBindings>(response.Content.ReadAsStringAsync().Result);
            }
        }

        /// <summary>
        /// Returns a new client for each call, and the caller disposes it. With UseProxy, it uses
        /// ProxyUri when set, otherwise the system proxy chosen for the target Uri (none when the
        /// system sends the target direct).
        /// </summary>
        protected HttpClient GetHttpClient(Uri xWebUri)
        {
            if (this.UseProxy)
            {
                ICredentials credentials = null;
                string proxyHost;
                int proxyPort;

                if (this.ProxyUri != null)
                {
                    proxyHost = this.ProxyUri.Host;
                    proxyPort = this.ProxyUri.Port;

                    // For example, a user name with an empty password still attaches credentials.
                    if (!string.IsNullOrEmpty(this.ProxyUserName) || !string.IsNullOrEmpty(this.ProxyUserPassword))
                    {
                        credentials = new NetworkCredential(this.ProxyUserName, this.ProxyUserPassword);
                    }
                }

                //No proxy set? Uses the system proxy
                else
                {
                    // The system proxy is resolved for this target Uri, so different hosts can get
                    // different proxies.
                    var systemWebproxy = WebRequest.GetSystemWebProxy();
                    // With no system proxy for the target the call goes direct, not through the
                    // target itself.
                    if (systemWebproxy.IsBypassed(xWebUri))
                        return new HttpClient();

                    proxyHost = systemWebproxy.GetProxy(xWebUri).Host;
                    proxyPort = systemWebproxy.GetProxy(xWebUri).Port;
                }

                // BypassProxyOnLocal false sends local addresses through the proxy as well.
                var proxy = new WebProxy(proxyHost, proxyPort)
                {
                    Credentials = credentials,
                    BypassProxyOnLocal = false
                };

                var httpClientHandler = new HttpClientHandler()
                {
                    Proxy = proxy,
                };

                // Passing true lets disposing the client dispose the handler and its proxy
                // settings.
                return new HttpClient(httpClientHandler, true);
            }
            else
            {
                return new HttpClient();
            }
        }
        #endregion
    }
}
