/*
 * Implements IRequestValuesService by forwarding each method to the matching static RequestValues
 * call, with no caching or checks. Code written against the interface can therefore read values of
 * the current request, such as GUIDs, session, product, cookies and headers, without calling the
 * static class directly. Results, including null, are returned exactly as RequestValues gives
 * them.
 */
using System.Collections.Specialized;
using System.Web;

using Cobalt.Infrastructure.Logging;

namespace MelvaBex.Bcl.Core.Diagnostics
{
    public class RequestValuesService : IRequestValuesService
    {
        public string GetParentGuid()
        {
            return RequestValues.getParentGUID();
        }
        public string GetRootGuid()
        {
            return RequestValues.getRootGUID();
        }
        public string GetTransactionGuid()
        {
            return RequestValues.getTransactionGUID();
        }
        public string GetSessionId()
        {
            return RequestValues.getSessionID();
        }
        public string GetUserGuid()
        {
            return RequestValues.getUserGUID();
        }
        public string GetProduct()
        {
            return RequestValues.getProduct();
        }
        public string GetBusinessUnit()
        {
            return RequestValues.getBusinessUnit();
        }
        public bool GetErrored()
        {
            return RequestValues.getErrored();
        }
        public bool GetLogVerticalTransaction()
        {
            return RequestValues.getLogVerticalTransaction();
        }
        public string GetApi()
        {
            return RequestValues.getAPI();
        }
        public string GetMetaInfo()
        {
            return RequestValues.getMetaInfo();
        }
        public string GetLogProfile()
        {
            return RequestValues.getLogProfile();
        }
        public string GetProductView()
        {
            return RequestValues.getProductView();
        }
        public string GetCallStackHash()
        {
            return RequestValues.getCallStackHash();
        }
        /// <summary>
        /// Returns whatever cookie collection RequestValues exposes; nothing is copied here.
        /// </summary>
        public HttpCookieCollection GetCookies()
        {
            return RequestValues.getCookies();
        }
        public NameValueCollection GetHeaders()
        {
            return RequestValues.getHeaders();
        }
        /// <summary>
        /// The name is passed through as given; no case or format change is applied here.
        /// </summary>
        public string GetHeader(string name)
        {
            return RequestValues.getHeader(name);
        }
    }
}
