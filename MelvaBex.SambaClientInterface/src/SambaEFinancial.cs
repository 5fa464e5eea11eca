/*
 * Calls the E-Financial and contact endpoints under BaseRoute, reusing the credential and session
 * loading of SambaBase. Each method runs TryCredentials first, so SessionBindings and the stored
 * long token are current, then sends one request with a UDSLongToken header. GetCompanyTaxId
 * returns the masked AR-CUIT identity of the company, or an empty string, and rethrows failures.
 * The upload and delete methods catch every exception and return "ERROR: " followed by the
 * exception text, so callers must check that prefix. Ids in delete routes are written as 32
 * uppercase hex digits without hyphens.
 */
using MelvaBex.SambaClientInterface.Dtos;
using MelvaBex.SambaClientInterface.Enumerations;
using MelvaBex.SambaClientInterface.Shared;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace MelvaBex.SambaClientInterface
{
    /// <summary>
    /// Exposes methods that allow you to consume the E-Financial API
    /// </summary>
    public class SambaEFinancial : SambaBase
    {
        /// <summary>
        /// Exposes methods to consume the E-Financial service
        /// </summary>
        public SambaEFinancial() : base() { }

        /// <summary>
        /// Gets the tax Id (CUIT)
        /// </summary>
        /// <returns></returns>
        public string GetCompanyTaxId()
        {
            // Any exception, including HTTP errors from EnsureSuccessStatusCode, reaches the
            // caller unchanged.
            try
            {
                TryCredentials();
                // The company id comes from the session bindings that TryCredentials has just
                // loaded.
                var uri = new Uri(this.BaseRoute + "/api/samba-contact/v1/companies/" + this.SessionBindings.CompanyId);
                using (var httpClient = GetHttpClient(uri))
                {
                    httpClient.DefaultRequestHeaders.Accept.Clear();
                    httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("UDSLongToken", SambaCredentials.Instance.UserToken[this.LinkedAccountId]?.LongToken);//Authorization header
                    HttpResponseMessage response = httpClient.GetAsync(uri).Result;
                    response.EnsureSuccessStatusCode();

                    var result = JsonConvert.DeserializeObject<CompanyV1Dto>(response.Content.ReadAsStringAsync().Result);

                    // The first identity whose kind id is AR-CUIT wins; a missing details object
                    // or identity list throws and is rethrown.
                    foreach(var identity in result.CompanyDetails.NationalIdentitiesExpanded)
                    {
                        // Ordinal, case-sensitive comparison, so a kind id written in another case
                        // does not match.
                        if(identity.Kind.Id == "AR-CUIT")
                        {
                            return identity.Masked;
                        }
                    }
                }

                // Returned when the company has no AR-CUIT identity, so an empty string means not
                // found rather than an error.
                return "";
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Uploads the financial analysis header
        /// </summary>
        /// <param name="xJsonFinancialAnalysis"></param>
        /// <returns></returns>
        public string UploadFinancialAnalysisHeader(string xJsonFinancialAnalysis)
        {
            // Posts the caller's JSON unchanged and returns the response body as text.
            try
            {
                TryCredentials();
                var uri = new Uri(this.BaseRoute + "/api/samba-efinancial/v1/efinancial/financial-analysis");
                using (var httpClient = GetHttpClient(uri))
                {
                    httpClient.DefaultRequestHeaders.Accept.Clear();
                    httpClient.DefaultRequestHeaders.Accept
                                  .Add(new MediaTypeWithQualityHeaderValue("application/json"));//ACCEPT header
                    httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("UDSLongToken", SambaCredentials.Instance.UserToken[this.LinkedAccountId]?.LongToken);//Authorization header

                    HttpResponseMessage response = null;
                    using (var jsonData = new StringContent(xJsonFinancialAnalysis, Encoding.UTF8, "application/json"))
                    {
                        using (var request = new HttpRequestMessage(HttpMethod.Post, uri))
                        {
                            request.Content = jsonData;
                            response = httpClient.SendAsync(request).Result;
                        }
                    }

                    // A failure status throws here and is turned into the error string by the
                    // catch below.
                    response.EnsureSuccessStatusCode();
                    return response.Content.ReadAsStringAsync().Result;
                }
            }
            catch (Exception e)
            {
                // Success and failure both come back as strings; only the "ERROR: " prefix tells
                // them apart.
                return "ERROR: " + e.ToString();
            }
        }

        /// <summary>
        /// Uploads the financial analysis details
        /// </summary>
        /// <param name="xJsonFinancialAnalysisDetailList"></param>
        /// <returns></returns>
        public string UploadFinancialAnalysisDetails(string xJsonFinancialAnalysisDetailList)
        {
            // Sends the detail list unchanged to the detail endpoint of the financial analysis
            // route and returns the response body text.
            try
            {
                TryCredentials();
                var uri = new Uri(this.BaseRoute + "/api/samba-efinancial/v1/efinancial/financial-analysis/detail");
                using (var httpClient = GetHttpClient(uri))
                {
                    httpClient.DefaultRequestHeaders.Accept.Clear();
                    httpClient.DefaultRequestHeaders.Accept
                                  .Add(new MediaTypeWithQualityHeaderValue("application/json"));//ACCEPT header
                    httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("UDSLongToken", SambaCredentials.Instance.UserToken[this.LinkedAccountId]?.LongToken);//Authorization header

                    HttpResponseMessage response = null;
                    using (var jsonData = new StringContent(xJsonFinancialAnalysisDetailList, Encoding.UTF8, "application/json"))
                    {
                        using (var request = new HttpRequestMessage(HttpMethod.Post, uri))
                        {
                            request.Content = jsonData;
                            response = httpClient.SendAsync(request).Result;
                        }
                    }

                    response.EnsureSuccessStatusCode();
                    return response.Content.ReadAsStringAsync().Result;
                }
            }
            catch (Exception e)
            {
                // Like the header upload, failures come back as "ERROR: " plus the exception text
                // instead of being thrown.
                return "ERROR: " + e.ToString();
            }
        }

        /// <summary>
        /// Deletes the details under the given analysis with an HTTP DELETE; the response body is
        /// discarded and "OK" is returned on success.
        /// </summary>
        public string DeleteFinancialAnalysisDetails(Guid xFinancialAnalysisId)
        {
            try
            {
                TryCredentials();
                // The default Guid format has lowercase hex and hyphens, so
                // 1b4e28ba-2fa1-11d2-883f-9f7c3f0a1b2c becomes 1B4E28BA2FA111D2883F9F7C3F0A1B2C in
                // the path.
                var uri = new Uri(this.BaseRoute + "/api/samba-efinancial/v1/efinancial/financial-analysis/" + xFinancialAnalysisId.ToString().Replace("-", string.Empty).ToUpper() + "/detail");
                using (var httpClient = GetHttpClient(uri))
                {

                    httpClient.DefaultRequestHeaders.Accept.Clear();
                    httpClient.DefaultRequestHeaders.Accept
                                  .Add(new MediaTypeWithQualityHeaderValue("application/json"));//ACCEPT header
                    httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("UDSLongToken", SambaCredentials.Instance.UserToken[this.LinkedAccountId]?.LongToken);//Authorization header

                    HttpResponseMessage response = null;

                    // The DELETE request carries no body; the id travels only in the path.
                    using (var request = new HttpRequestMessage(HttpMethod.Delete, uri))
                    {
                        response = httpClient.SendAsync(request).Result;
                    }

                    response.EnsureSuccessStatusCode();
                    return "OK";
                }
            }
            catch (Exception e)
            {
                return "ERROR: " + e.ToString();
            }
        }

        /// <summary>
        /// Deletes the analysis record itself with the same id formatting as the detail deletion,
        /// but without the /detail suffix.
        /// </summary>
        public string DeleteFinancialAnalysis(Guid xFinancialAnalysisId)
        {
            try
            {
                TryCredentials();
                var uri = new Uri(this.BaseRoute + "/api/samba-efinancial/v1/efinancial/financial-analysis/" + xFinancialAnalysisId.ToString().Replace("-", string.Empty).ToUpper());
                using (var httpClient = GetHttpClient(uri))
                {
                    httpClient.DefaultRequestHeaders.Accept.Clear();
                    httpClient.DefaultRequestHeaders.Accept
                                  .Add(new MediaTypeWithQualityHeaderValue("application/json"));//ACCEPT header
                    httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("UDSLongToken", SambaCredentials.Instance.UserToken[this.LinkedAccountId]?.LongToken);//Authorization header

                    HttpResponseMessage response = null;

                    using (var request = new HttpRequestMessage(HttpMethod.Delete, uri))
                    {
                        response = httpClient.SendAsync(request).Result;
                    }

                    // Any non-success status, such as an unknown id, surfaces as the "ERROR: "
                    // string from the catch below.
                    response.EnsureSuccessStatusCode();
                    return "OK";
                }
            }
            catch (Exception e)
            {
                return "ERROR: " + e.ToString();
            }
        }
    }
}
