/*
 * Holds three request header names and copies whichever of them have a value from a lookup
 * function into an outgoing WebHeaderCollection.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace MelvaBex.Bcl.Core.Diagnostics
{
    public static class CobaltHeaders
    {
        /// <summary>
        /// An iterator, so each enumeration yields the same three names in the same order.
        /// </summary>
        public static IEnumerable<string> CobaltHeaderKeys
        {
            get
            {
                yield return "x-cobalt-product-container";
                yield return "x-cobalt-security-userguid";
                yield return "x-cobalt-security-sessionid";
            }
        }

        /// <summary>
        /// A name is skipped when the lookup returns null or empty. Otherwise the indexer sets that
        /// header, replacing any value already present under the name.
        /// </summary>
        public static void Copy(Func<string, string> lookupValue, WebHeaderCollection webHeaders)
        {
            foreach(var key in CobaltHeaderKeys)
            {
                var val = lookupValue(key);
                if(string.IsNullOrEmpty(val))
                    continue;

                webHeaders[key] = val;
            }
        }
    }
}
