using System;
using System.Collections.Generic;
using System.Reflection;
using MelvaBex.OnvioClientInterface.Attributes;
using MelvaBex.OnvioClientInterface.Enumerations;

namespace MelvaBex.OnvioClientInterface.Utilities {
    public static class UrlBuilder {
        /// <summary>
        /// Joins the root URL and the path held by the entry's ServiceUri attribute, replacing each
        /// key of args (braces included, exact case) by its URL-encoded value. A query written in
        /// the template is kept.
        /// </summary>
        public static Uri GetUrlFromAttribute(string rootUrl, OnvioServiceUrl url, Dictionary<string, string> args) {
            if (string.IsNullOrWhiteSpace(rootUrl))
                throw new ArgumentNullException(nameof(rootUrl));

            var path = typeof(OnvioServiceUrl).GetField(url.ToString()).GetCustomAttribute<ServiceUriAttribute>().Uri;
            if (args != null) {
                foreach (var arg in args)
                    path = path.Replace(arg.Key, Uri.EscapeDataString(arg.Value ?? string.Empty));
            }

            return new Uri(rootUrl.TrimEnd('/') + path);
        }
    }
}
