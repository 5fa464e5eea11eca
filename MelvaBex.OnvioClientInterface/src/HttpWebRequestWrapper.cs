/*
 * Exposes one HttpWebRequest at a time through plain members. CreateRequest must run first: until
 * then HttpRequest is null, and every property, stream call, proxy setter and header setter throws
 * NullReferenceException. Headers, proxy and other properties have to be set before
 * GetRequestStream or GetResponseStream starts the request.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using MelvaBex.Bcl.Core.Utilities;
using MelvaBex.OnvioClientInterface.Enumerations;
using MelvaBex.OnvioClientInterface.Interfaces;

namespace MelvaBex.OnvioClientInterface {
    /// <summary>
    /// IHttpWebRequestWrapper over HttpWebRequest: the properties read and write the request that
    /// the last CreateRequest built.
    /// </summary>
    public class HttpWebRequestWrapper : IHttpWebRequestWrapper {
        public HttpWebRequest HttpRequest { get; set; }

        public string Accept { get => HttpRequest.Accept; set => HttpRequest.Accept = value; }
        public long ContentLength { get => HttpRequest.ContentLength; set => HttpRequest.ContentLength = value; }
        public string ContentType { get => HttpRequest.ContentType; set => HttpRequest.ContentType = value; }
        public CookieContainer CookieContainer { get => HttpRequest.CookieContainer; set => HttpRequest.CookieContainer = value; }
        public bool KeepAlive { get => HttpRequest.KeepAlive; set => HttpRequest.KeepAlive = value; }
        public string Method { get => HttpRequest.Method; set => HttpRequest.Method = value; }
        public Version ProtocolVersion { get => HttpRequest.ProtocolVersion; set => HttpRequest.ProtocolVersion = value; }

        public void CreateRequest(Uri uri) {
            // Replaces any earlier request; the cast holds for http and https URIs and throws
            // InvalidCastException for other schemes.
            HttpRequest = (HttpWebRequest)WebRequest.Create(uri);
        }

        public Stream GetRequestStream() {
            return HttpRequest.GetRequestStream();
        }

        public Stream GetResponseStream() {
            // GetResponse sends the request if needed and throws WebException on a failing status,
            // so no stream is returned then.
            return HttpRequest.GetResponse().GetResponseStream();
        }

        public void SetProxy(WebProxy webProxy) {
            HttpRequest.Proxy = webProxy;
        }

        public void SetAuthorizationHeader(string tokenValue) {
            // The scheme word comes from the TextAttribute on HeaderType.UDSLongToken; without
            // that attribute GetCustomAttribute returns null and reading Text throws.
            var scheme = typeof(HeaderType).GetField(HeaderType.UDSLongToken.ToString()).GetCustomAttribute<TextAttribute>().Text;
            HttpRequest.Headers[HttpRequestHeader.Authorization] = scheme + " " + tokenValue;
        }
    }
}
