using System;
using System.Net;
using System.Net.Http;
using MelvaBex.OnvioClientInterface.Interfaces;

namespace MelvaBex.OnvioClientInterface.Utilities {
    public class HttpHelper : IHttpHelper {
        /// <summary>
        /// Without settings, every client connects directly.
        /// </summary>
        public HttpHelper() {
        }

        public HttpHelper(ISettingsProvider settingsProvider) {
            if (settingsProvider == null)
                throw new ArgumentNullException(nameof(settingsProvider));

            SettingsProvider = settingsProvider;
        }

        private ISettingsProvider SettingsProvider { get; set; }

        /// <summary>
        /// Returns a new client for each call, and the caller disposes it. With UseProxy, it uses
        /// ProxyUri when set, otherwise the system proxy chosen for the root URL.
        /// </summary>
        public HttpClient GetHttpClient() {
            if (SettingsProvider == null || !SettingsProvider.UseProxy)
                return new HttpClient();

            ICredentials credentials = null;
            Uri proxyUri = SettingsProvider.ProxyUri;
            if (proxyUri != null) {
                if (!string.IsNullOrEmpty(SettingsProvider.ProxyUserName) || !string.IsNullOrEmpty(SettingsProvider.ProxyUserPassword))
                    credentials = new NetworkCredential(SettingsProvider.ProxyUserName, SettingsProvider.ProxyUserPassword);
            }
            else {
                proxyUri = WebRequest.GetSystemWebProxy().GetProxy(new Uri(SettingsProvider.OnvioRootUrl));
            }

            var proxy = new WebProxy(proxyUri.Host, proxyUri.Port) {
                Credentials = credentials,
                BypassProxyOnLocal = false
            };

            return new HttpClient(new HttpClientHandler { Proxy = proxy }, true);
        }
    }
}
