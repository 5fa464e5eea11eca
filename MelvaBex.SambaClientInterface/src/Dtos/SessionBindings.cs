/*
 * Groups what a session carries: id, routing table, access controls, SSL flag, permissions, an
 * application configuration map, and firm, contact and route-map strings.
 */
using System.Collections.Generic;
using System.Net.WebSockets;

namespace MelvaBex.SambaClientInterface.Dtos
{
    public class SessionBindings
    {
        public string SessionId { get; set; }
        public Dictionary<string, string> RoutingTable { get; set; }
        public string[] InfrastructureAccessControls { get; set; }
        public bool SslEnabled { get; set; }
        public  FeatureResourcePermissions FeatureResourcePermissions { get; set; }
        public Dictionary<string, string> ApplicationConfiguration { get; set; }        

        /// <summary>
        /// Read-only: looks up the "CompanyId" key and returns null when it is absent;
        /// ApplicationConfiguration must be set first, or the lookup throws NullReferenceException.
        /// </summary>
        public string CompanyId
        {
            get
            {
                string companyId;
                if (!ApplicationConfiguration.TryGetValue("CompanyId", out companyId))
                {
                    return null;
                }

                return companyId;
            }
        }
        public string EmsFirmId { get; set; }
        public string ContactId { get; set; }        
        public string CobaltRouteMap { get; set; }
    }
}
