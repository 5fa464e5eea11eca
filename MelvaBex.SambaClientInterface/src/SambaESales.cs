/*
 * Sends JSON uploads and sale-order requests to an e-sales web service and returns each response
 * body as a string. Each public method calls TryCredentials, builds a base address, creates a
 * client through GetHttpClient, sets a UDSLongToken authorization header from the credentials
 * stored for LinkedAccountId, then blocks on the request with .Result. The base address is the
 * "SambaESalesServices" routing-table entry, with "https" replaced by BaseRoute's scheme, or else
 * BaseRoute plus "/api/samba-esales". A non-success status throws from EnsureSuccessStatusCode,
 * and every catch block rethrows the exception unchanged.
 */
namespace MelvaBex.SambaClientInterface
{
    // Native .NET 4.6.1
    using System;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Reflection;
    using System.Threading;
    using System.Linq;

    // Project Packages (Mandatory)
    using OnvioClientInterface.Attributes;
    using SambaClientInterface.Enumerations;

    public class SambaESales : SambaBase
    {
        /// <summary>
        /// Compared against the lower-cased current UI culture name in UpdateSaleOrderStatus to
        /// decide whether the offset header is sent.
        /// </summary>
        private const string CultureARName = "es-ar";

        public SambaESales() : base()
        {
        }

        /// <summary>
        /// Finds the enum member whose name matches xService and returns the Uri of its first
        /// ServiceUriAttribute. A member without that attribute makes the [0] index throw. An
        /// undefined value leaves memberInfo null, so the next line throws.
        /// </summary>
        private string getServiceUrl(SambaESalesUrl xService)
        {
            MemberInfo memberInfo = typeof(SambaESalesUrl).GetMember(xService.ToString()).FirstOrDefault();

            return ((ServiceUriAttribute)memberInfo.GetCustomAttributes(typeof(ServiceUriAttribute), false)[0]).Uri;
        }

        /// <summary>
        /// Insert and Delete both map to POST, because UploadData marks deletes by adding "/delete"
        /// to the path. Update maps to PUT, and any other value returns null.
        /// </summary>
        private HttpMethod getServiceMethod(UploadMethods xMethod)
        {
            HttpMethod httpMethod = null;

            switch (xMethod)
            {
                case UploadMethods.Insert:
                case UploadMethods.Delete:
                    httpMethod = HttpMethod.Post;
                    break;
                case UploadMethods.Update:
                    httpMethod = HttpMethod.Put;
                    break;
            }

            return httpMethod;
        }

        /// <summary>
        /// For example, a Delete on any service except ShippingAddressBulkLoad POSTs to base +
        /// service path + "/delete". A Delete on ShippingAddressBulkLoad sends an HTTP DELETE
        /// carrying the body to the unchanged path. An Update on CustomerBulkload with
        /// xSendRegistrationMail false PUTs to the path + "?sendRegistrationMail=false".
        /// </summary>
        public string UploadData(SambaESalesUrl xService, UploadMethods xMethod, string xJson, bool xSendRegistrationMail = true)
        {
            try
            {
                TryCredentials();

                var strUri = $"{ (SessionBindings.RoutingTable.ContainsKey("SambaESalesServices")
                    ? SessionBindings.RoutingTable["SambaESalesServices"].Replace("https", BaseRoute.Substring(0, BaseRoute.IndexOf(":"))) 
                    : $"{ BaseRoute }/api/samba-esales") }{ getServiceUrl(xService) }";

                // The client is built from the address before the suffixes below are added. The
                // request later passes the final absolute strUri, so the suffixes still reach the
                // server.
                using (var client = this.GetHttpClient(new Uri(strUri)))
                {
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    // The ?. operator means an entry without a token sends a null header parameter
                    // rather than failing here.
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("UDSLongToken", SambaCredentials.Instance.UserToken[LinkedAccountId]?.LongToken);

                    HttpResponseMessage response = null;

                    using (var content = new StringContent(xJson, System.Text.Encoding.UTF8, "application/json"))
                    {
                        if (xMethod == UploadMethods.Delete && xService != SambaESalesUrl.ShippingAddressBulkLoad)
                            strUri = $"{strUri}/delete";

                        if (xMethod == UploadMethods.Update && xService == SambaESalesUrl.CustomerBulkload && !xSendRegistrationMail)
                            strUri = $"{ strUri }?sendRegistrationMail=false";

                        HttpMethod httpMethod = null;

                        if (xMethod == UploadMethods.Delete && xService == SambaESalesUrl.ShippingAddressBulkLoad)
                            httpMethod = HttpMethod.Delete;
                        else
                            httpMethod = this.getServiceMethod(xMethod);

                        using (var request = new HttpRequestMessage(httpMethod, strUri))
                        {
                            request.Content = content;
                            // Blocking on .Result makes the call synchronous. Transport failures
                            // therefore arrive wrapped in an AggregateException.
                            response = client.SendAsync(request).Result;
                        }
                    }

                    // The response is checked only after the request and content are disposed; it
                    // stays readable because it is a separate object.
                    response.EnsureSuccessStatusCode();

                    return response.Content.ReadAsStringAsync().Result;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Fetches pending sale orders with a GET. The Accept list is cleared and nothing is added
        /// back.
        /// </summary>
        public string GetSaleOrders()
        {
            try
            {
                TryCredentials();

                var strUri = SessionBindings.RoutingTable.ContainsKey("SambaESalesServices")
                    ? SessionBindings.RoutingTable["SambaESalesServices"].Replace("https", BaseRoute.Substring(0, BaseRoute.IndexOf(":")))
                    : $"{ BaseRoute }/api/samba-esales";

                using (var client = this.GetHttpClient(new Uri($"{ strUri }/v1/sale-orders/pending")))
                {
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("UDSLongToken", SambaCredentials.Instance.UserToken[LinkedAccountId]?.LongToken);

                    // This is the same absolute address that was given to GetHttpClient.
                    var response = client.GetAsync($"{ strUri }/v1/sale-orders/pending").Result;
                    response.EnsureSuccessStatusCode();

                    return response.Content.ReadAsStringAsync().Result;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Appends the ServiceUri of the given enum member after "/v1/sale-orders". The reflection
        /// lookup runs twice, once for the client and once for the GET.
        /// </summary>
        public string GetSaleOrdersByStatus(SambaESalesUrl xService)
        {
            try
            {
                TryCredentials();
                
                var strUri = SessionBindings.RoutingTable.ContainsKey("SambaESalesServices")
                    ? SessionBindings.RoutingTable["SambaESalesServices"].Replace("https", BaseRoute.Substring(0, BaseRoute.IndexOf(":")))
                    : $"{BaseRoute}/api/samba-esales";

                using (var client = this.GetHttpClient(new Uri($"{strUri}/v1/sale-orders{this.getServiceUrl(xService)}")))
                {
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("UDSLongToken", SambaCredentials.Instance.UserToken[LinkedAccountId]?.LongToken);

                    var response = client.GetAsync($"{strUri}/v1/sale-orders{this.getServiceUrl(xService)}").Result;
                    response.EnsureSuccessStatusCode();

                    return response.Content.ReadAsStringAsync().Result;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// PUTs xJson to "/v1/sale-orders/{xId}/processed". xId is inserted into the path as given,
        /// with no escaping.
        /// </summary>
        public string UpdateSaleOrderStatus(string xId, string xJson)
        {
            try
            {
                TryCredentials();

                var strUri = SessionBindings.RoutingTable.ContainsKey("SambaESalesServices")
                    ? SessionBindings.RoutingTable["SambaESalesServices"].Replace("https", BaseRoute.Substring(0, BaseRoute.IndexOf(":")))
                    : $"{ BaseRoute }/api/samba-esales";

                using (var client = this.GetHttpClient(new Uri($"{ strUri }/v1/sale-orders/{ xId }/processed")))
                {
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("UDSLongToken", SambaCredentials.Instance.UserToken[LinkedAccountId]?.LongToken);

                    // The offset header with value "180" is added only when the UI culture is
                    // es-ar in any casing. Other cultures send no such header.
                    if (Thread.CurrentThread.CurrentUICulture.Name.ToLower() == CultureARName)
                        client.DefaultRequestHeaders.Add("user-time-zone-offset-minutes", "180");

                    HttpResponseMessage response = null;

                    using (var content = new StringContent(xJson, System.Text.Encoding.UTF8, "application/json"))
                    {
                        using (var request = new HttpRequestMessage(HttpMethod.Put, $"{ strUri }/v1/sale-orders/{ xId }/processed"))
                        {
                            request.Content = content;
                            response = client.SendAsync(request).Result;
                        }
                    }

                    response.EnsureSuccessStatusCode();

                    return response.Content.ReadAsStringAsync().Result;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Chooses both the HTTP verb and the path shaping used in UploadData.
        /// </summary>
        public enum UploadMethods
        {
            Insert,
            Update,
            Delete
        }
    }
}
