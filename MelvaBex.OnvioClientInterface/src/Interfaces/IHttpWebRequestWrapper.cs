/*
 * Mirrors the settable properties of HttpWebRequest (accept, content type and length, cookies,
 * keep-alive, method, protocol version) and adds creating a request from a Uri, proxy and
 * authorization-header setters, and the request and response streams. Callers can then work
 * against this interface instead of the concrete class.
 */
using System;
using System.IO;
using System.Net;

namespace MelvaBex.OnvioClientInterface.Interfaces {
    public interface IHttpWebRequestWrapper {
        string Accept { get; set; }
        long ContentLength { get; set; }
        string ContentType { get; set; }
        CookieContainer CookieContainer { get; set; }
        HttpWebRequest HttpRequest { get; set; }
        bool KeepAlive { get; set; }
        string Method { get; set; }
        Version ProtocolVersion { get; set; }
        void CreateRequest(Uri uri);
        Stream GetRequestStream();
        Stream GetResponseStream();
        void SetProxy(WebProxy webProxy);
        void SetAuthorizationHeader(string tokenValue);
    }
}
