/*
 * Session data holding a session id, feature permissions, string maps for application
 * configuration and routing, a list of access-control names, an SSL flag, and company, firm,
 * route-map and contact identifiers.
 */
using System.Collections.Generic;

namespace MelvaBex.OnvioClientInterface.Dtos
{
    using MelvaBex.OnvioClientInterface.Dtos;
    using Newtonsoft.Json;

    public class SessionBindingsV1Dto
    {
        [JsonProperty("sessionId")]
        public string SessionId { get; set; }

        /// <summary>
        /// JSON key casing is mixed, PascalCase here and camelCase elsewhere, exactly as each
        /// attribute spells it.
        /// </summary>
        [JsonProperty("FeatureResourcePermissions")]
        public FeatureResourcePermissionsDto FeatureResourcePermissions { get; set; }

        /// <summary>
        /// Dictionaries and lists are null when their keys are absent, since the type allocates
        /// none of them itself.
        /// </summary>
        [JsonProperty("ApplicationConfiguration")]
        public Dictionary<string, string> ApplicationConfiguration { get; set; }

        [JsonProperty("InfrastructureAccessControls")]
        public IList<string> InfrastructureAccessControls { get; set; }

        [JsonProperty("SslEnabled")]
        public bool SslEnabled { get; set; }

        [JsonProperty("RoutingTable")]
        public Dictionary<string, string> RoutingTable { get; set; }

        [JsonProperty("companyId")]
        public string CompanyId { get; set; }

        [JsonProperty("emsFirmId")]
        public string EmsFirmId { get; set; }

        [JsonProperty("cobaltRouteMap")]
        public string CobaltRouteMap { get; set; }

        [JsonProperty("contactId")]
        public string ContactId { get; set; }
    }
}
