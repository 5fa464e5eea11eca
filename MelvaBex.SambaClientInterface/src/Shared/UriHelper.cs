/*
 * Builds request URIs from enum values. The first three GetUri overloads narrow toward the fourth.
 * The fourth finds the base URL in the session's routing table by the route enum's TextAttribute
 * text and appends the path from the url enum's ServiceUriAttribute. It then substitutes
 * placeholders with URL-encoded values and adds any filters as a query string through
 * AddQueryParameters.
 */
using MelvaBex.OnvioClientInterface.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;

namespace MelvaBex.SambaClientInterface.Shared
{
    internal sealed class UriHelper
    {
        internal Uri GetUri(Enum route, Enum url, Dtos.SessionBindings sessionBindings)
        {
            // Casting null to the array type selects the params overload below instead of one that
            // takes filters.
            return GetUri(route, url, sessionBindings, (KeyValuePair<Enum, string>[])null);
        }

        internal Uri GetUri(Enum route, Enum url, Dtos.SessionBindings sessionBindings, params KeyValuePair<Enum, string>[] additionalUrlParameters)
        {
            // Casting null to FilterAndSearchDto selects the next overload rather than the
            // dictionary one.
            return GetUri(route, url, sessionBindings, (FilterAndSearchDto)null, additionalUrlParameters);
        }

        internal Uri GetUri(Enum route, Enum url, Dtos.SessionBindings sessionBindings, FilterAndSearchDto filterInfo, params KeyValuePair<Enum, string>[] additionalUrlParameters)
        {
            IDictionary<string, string> filters = null;
            if (filterInfo != null)
            {
                filters = filterInfo.ToDictionary();
            }
            return GetUri(route, url, sessionBindings, filters, additionalUrlParameters);
        }

        internal Uri GetUri(Enum route, Enum url, Dtos.SessionBindings sessionBindings, IDictionary<string, string> filters, params KeyValuePair<Enum, string>[] additionalUrlParameters)
        {
            var serviceBaseUrl = sessionBindings.RoutingTable[Shared.Utilities.GetAttribute<TextAttribute>(route).Text];
            // Reads the ServiceUriAttribute of the enum member named by url; First throws if that
            // member has no such attribute.
            var addressAttribute = (ServiceUriAttribute)url.GetType().GetMember(url.ToString()).FirstOrDefault().GetCustomAttributes(typeof(ServiceUriAttribute), false).First();
            var uri = serviceBaseUrl + addressAttribute.Uri;

            if (additionalUrlParameters != null)
            {
                foreach (var parameter in additionalUrlParameters)
                {
                    // Every occurrence of the key's TextAttribute text in the URI is replaced with
                    // the encoded value; for example, the value "a b" becomes "a+b".
                    uri = uri.Replace(Shared.Utilities.GetAttribute<TextAttribute>(parameter.Key).Text, HttpUtility.UrlEncode(parameter.Value));
                }
            }

            if (filters != null)
            {
                uri = AddQueryParameters(uri, filters);
            }

            return new Uri(uri);
        }

        private string AddQueryParameters(string value, IDictionary<string, string> queryParameters)
        {
            var sb = new StringBuilder(value);

            // If the URI already has a question mark, each new pair starts with an ampersand;
            // otherwise a question mark is added and the first pair has none, so /x with {top: 5}
            // becomes /x?top=5.
            var needsSeparator = true;
            if (!value.Contains("?"))
            {
                sb.Append("?");
                needsSeparator = false;
            }

            foreach (var queryParameter in queryParameters)
            {
                if (needsSeparator)
                {
                    sb.Append("&");
                }
                sb.Append(queryParameter.Key);
                sb.Append("=");
                sb.Append(HttpUtility.UrlEncode(queryParameter.Value));
                needsSeparator = true;
            }

            return sb.ToString();
        }
    }
}
