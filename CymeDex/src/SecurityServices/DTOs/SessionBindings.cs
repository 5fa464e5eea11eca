/*
 * Session bindings returned by GetSessionBindings: a routing table, access controls, feature
 * permissions and an application configuration map from which CompanyId is read.
 */
using System.Collections.Generic;

namespace CymeDex.SecurityServices.DTOs
{
    public class SessionBindings
    {
        public string SessionId { get; set; }
        public Dictionary<string, string> RoutingTable { get; set; }
        public string[] InfrastructureAccessControls { get; set; }
        public bool SslEnabled { get; set; }
        public FeatureResourcePermissions FeatureResourcePermissions { get; set; }
        public Dictionary<string, string> ApplicationConfiguration { get; set; }

        public string CompanyId
        {
            get
            {
                // A missing key gives null; a null ApplicationConfiguration makes TryGetValue
                // throw.
                return ApplicationConfiguration.TryGetValue("CompanyId", out var val) ? val : null;
            }
        }

        public string EmsFirmId { get; set; }
        public string ContactId { get; set; }
        public string CobaltRouteMap { get; set; }
    }
}
