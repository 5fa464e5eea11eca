/*
 * Obtains a long token by posting credentials as JSON and stores it in TokenStorage.LongToken,
 * where other code reads it. GetLongToken chooses the endpoint and the body by
 * SettingsProvider.IsEcosystem. GetLongTokenByAccountId makes sure a token is held, then posts an
 * empty object with that token as authorization and keeps the linked account's token in its place.
 * Both go through RequestLongToken, which sets up the one shared HttpWebRequestWrapper step by
 * step for each request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using MelvaBex.Bcl.Core.Utilities;
using MelvaBex.OnvioClientInterface.Dtos;
using MelvaBex.OnvioClientInterface.Enumerations;
using MelvaBex.OnvioClientInterface.Exceptions;
using MelvaBex.OnvioClientInterface.Interfaces;
using MelvaBex.OnvioClientInterface.Utilities;
using Newtonsoft.Json;

namespace MelvaBex.OnvioClientInterface {
    /// <summary>
    /// Signs in through the security sessions (or, in an ecosystem setting, the integration
    /// service's accounts) and keeps the long token in TokenStorage. Any failure comes out as
    /// MelvaBexLogOnException.
    /// </summary>
    public class AuthenticationProvider : IAuthenticationProvider {
        /// <summary>
        /// userName and getPassword are not checked. getPassword is called only during a
        /// non-ecosystem sign-in, so the password is read afresh on each such call.
        /// </summary>
        public AuthenticationProvider(ISettingsProvider settingsProvider, ITokenStorage tokenStorage, string userName, Func<string> getPassword, IHttpWebRequestWrapper httpWebRequestWrapper) {
            if (settingsProvider == null)
                throw new ArgumentNullException(nameof(settingsProvider));

            if (tokenStorage == null)
                throw new ArgumentNullException(nameof(tokenStorage));

            if (httpWebRequestWrapper == null)
                throw new ArgumentNullException(nameof(httpWebRequestWrapper));

            SettingsProvider = settingsProvider;
            TokenStorage = tokenStorage;
            UserName = userName;
            GetPassword = getPassword;
            HttpWebRequestWrapper = httpWebRequestWrapper;
        }

        public ITokenStorage TokenStorage { get; private set; }
        private ISettingsProvider SettingsProvider { get; set; }
        private string UserName { get; set; }
        private Func<string> GetPassword { get; set; }
        private IHttpWebRequestWrapper HttpWebRequestWrapper { get; set; }

        public void GetLongToken() {
            if (SettingsProvider.IsEcosystem) {
                // An ecosystem sign-in uses the integration service's URL and sends the subscriber
                // and user ids, with no password.
                var url = UrlBuilder.GetUrlFromAttribute(SettingsProvider.EcosystemIntegrationServiceUrl, OnvioServiceUrl.AccountsV1, new Dictionary<string, string>());
                TokenStorage.LongToken = RequestLongToken(url, new CredentialRequestEcosystemDto { SubscriberCode = SettingsProvider.EcosystemSubscriberId, UserCode = SettingsProvider.EcosystemUserId }, null);
            }
            else {
                // Otherwise the sessions endpoint under the root URL gets the user name and the
                // delegate's password. The stored token changes only after RequestLongToken
                // returns, so a failure leaves the old one in place.
                var url = UrlBuilder.GetUrlFromAttribute(SettingsProvider.OnvioRootUrl, OnvioServiceUrl.SessionsV2, new Dictionary<string, string>());
                TokenStorage.LongToken = RequestLongToken(url, new CredentialRequestDto { UserName = UserName, Password = GetPassword() }, null);
            }
        }

        /// <summary>
        /// Exchanges the held token (signing in first when there is none) for one of the linked
        /// account.
        /// </summary>
        public void GetLongTokenByAccountId(string linkedAccountId) {
            // A blank id also raises ArgumentNullException, not ArgumentException.
            if (string.IsNullOrWhiteSpace(linkedAccountId))
                throw new ArgumentNullException(nameof(linkedAccountId));

            // A token is obtained first because it is sent as the authorization for the exchange;
            // the reply then overwrites it in storage.
            if (string.IsNullOrWhiteSpace(TokenStorage.LongToken))
                GetLongToken();

            // The linked account id is filled into the URL template under the key given by
            // UrlParamTypes.LinkedAccountId's Text attribute.
            var urlArguments = new Dictionary<string, string> { { GetText(UrlParamTypes.LinkedAccountId), linkedAccountId } };
            var url = UrlBuilder.GetUrlFromAttribute(SettingsProvider.OnvioRootUrl, OnvioServiceUrl.SessionsAccountV2, urlArguments);
            // new object() serializes to {}, so the body is empty and the token alone identifies
            // the caller.
            TokenStorage.LongToken = RequestLongToken(url, new object(), TokenStorage.LongToken);
        }

        /// <summary>
        /// Posts the body as JSON, with the token when one is given, and returns the LongToken of
        /// the reply.
        /// </summary>
        private string RequestLongToken(Uri url, object body, string token) {
            try {
                var json = GetText(HeaderType.ApplicationJson);
                HttpWebRequestWrapper.CreateRequest(url);
                HttpWebRequestWrapper.Method = "POST";
                HttpWebRequestWrapper.Accept = json;
                HttpWebRequestWrapper.ContentType = json + "; charset=utf-8";
                // A null token means no Authorization header, which is the case for both sign-in
                // paths.
                if (token != null)
                    HttpWebRequestWrapper.SetAuthorizationHeader(token);

                // A proxy is used only when it is enabled and has a URI. Credentials are added if
                // either the user name or the password is non-empty, so a user name with an empty
                // password still gets them.
                if (SettingsProvider.UseProxy && SettingsProvider.ProxyUri != null) {
                    var proxy = new WebProxy(SettingsProvider.ProxyUri);
                    if (!string.IsNullOrEmpty(SettingsProvider.ProxyUserName) || !string.IsNullOrEmpty(SettingsProvider.ProxyUserPassword))
                        proxy.Credentials = new NetworkCredential(SettingsProvider.ProxyUserName, SettingsProvider.ProxyUserPassword);
                    HttpWebRequestWrapper.SetProxy(proxy);
                }

                var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
                // ContentLength counts UTF-8 bytes, not characters; for example, "ñ" is one
                // character but two bytes.
                HttpWebRequestWrapper.ContentLength = bytes.Length;
                using (var requestStream = HttpWebRequestWrapper.GetRequestStream())
                    requestStream.Write(bytes, 0, bytes.Length);

                using (var reader = new StreamReader(HttpWebRequestWrapper.GetResponseStream())) {
                    var longToken = JsonConvert.DeserializeObject<LongTokenDto>(reader.ReadToEnd());
                    // A reply that parses to null, or whose Token is blank, is treated as a
                    // failure.
                    if (longToken == null || string.IsNullOrWhiteSpace(longToken.Token))
                        throw new InvalidOperationException("The reply holds no LongToken.");

                    return longToken.Token;
                }
            }
            catch (Exception e) {
                // Every exception raised inside the try, including the one thrown just above, is
                // wrapped so that callers handle a single exception type.
                throw new MelvaBexLogOnException(e);
            }
        }

        private static string GetText(Enum value) {
            // There is no fallback here: an enum value without a Text attribute makes
            // GetCustomAttribute return null and the .Text access throw NullReferenceException.
            return value.GetType().GetField(value.ToString()).GetCustomAttribute<TextAttribute>().Text;
        }
    }
}
