/*
 * Four calls read or update either one employee's certificate status or the company's, as GET and
 * PUT requests under a base URL read from configuration on each call. All of them go through Send,
 * which normalises the token, sends JSON with a fresh HttpClient and blocks for the reply.
 */
using System;
using System.Configuration;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Encode.PayslipsAPI.Interface;
using Newtonsoft.Json;

namespace Encode.PayslipsAPI
{
    /// <summary>
    /// Reads and writes certificate statuses under {SambaServer}/api/samba-payslip/v1/certificate-status.
    /// Failures throw HttpRequestException.
    /// </summary>
    public class CertificateRequestStatusEndpoint : ICertificateRequestStatusEndpoint
    {
        private const string Scheme = "UDSLongToken";

        /// <summary>
        /// Escaping keeps the id to one path segment: an id "a/b" is sent as employee/a%2Fb.
        /// </summary>
        public CertificateRequestStatusV1Dto Get(string employeeId, string token) =>
            Send<CertificateRequestStatusV1Dto>(HttpMethod.Get, "employee/" + Uri.EscapeDataString(employeeId), null, token);

        public CertificateRequestStatusV1Dto Update(CertificateRequestStatusV1Dto certificateRequestStatus, string token) =>
            Send<CertificateRequestStatusV1Dto>(HttpMethod.Put, "employee/" + Uri.EscapeDataString(certificateRequestStatus.EmployeeId), certificateRequestStatus, token);

        public CertificateStatusRequestCompanyV1Dto GetCertificateCompany(string token) =>
            Send<CertificateStatusRequestCompanyV1Dto>(HttpMethod.Get, "company", null, token);

        public CertificateStatusRequestCompanyV1Dto UpdateCertificateCompany(CertificateStatusRequestCompanyV1Dto certificateStatus, string token) =>
            Send<CertificateStatusRequestCompanyV1Dto>(HttpMethod.Put, "company", certificateStatus, token);

        private static string BaseUrl
        {
            get
            {
                // Mono's System.Web, once loaded, can leave AppSettings without the host's file; it
                // is read directly then.
                var server = ConfigurationManager.AppSettings["SambaServer"]
                             ?? ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings["SambaServer"]?.Value;
                return server.TrimEnd('/') + "/api/samba-payslip/v1/certificate-status/";
            }
        }

        /// <summary>
        /// Scheme is 12 characters long, so "UDSLongToken abc" becomes "abc" here, and the header
        /// below then adds the scheme exactly once.
        /// </summary>
        private static T Send<T>(HttpMethod method, string path, object body, string token)
        {
            // Callers pass the token bare or as a whole header value.
            if (token != null && token.StartsWith(Scheme + " ", StringComparison.OrdinalIgnoreCase))
                token = token.Substring(Scheme.Length + 1);

            // A client is made for each call, so the token set on its default headers applies only
            // to this request.
            using (var httpClient = new HttpClient())
            {
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(Scheme, token);
                var request = new HttpRequestMessage(method, BaseUrl + path);
                // GET calls pass a null body and send no content.
                if (body != null)
                    request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                var response = httpClient.SendAsync(request).Result;
                // This throws before the body is parsed, so a reply with an error status never
                // reaches the deserializer.
                response.EnsureSuccessStatusCode();
                return JsonConvert.DeserializeObject<T>(response.Content.ReadAsStringAsync().Result);
            }
        }
    }
}
