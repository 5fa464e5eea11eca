namespace MelvaBex.Bcl.Core.Models
{
    using System.Collections.Generic;

    /// <summary>
    /// This is model object with all sessions bindings information for a provided session.
    /// </summary>
    public class MelvaBexSessionBindingsModel
    {
        public Dictionary<string, string> RoutingTable { get; set; }

        public bool SslEnabled { get; set; }

        /// <summary>
        /// UserInformationModel reads the CompanyId and ContactId keys from this dictionary; when
        /// it is null, both stay unset.
        /// </summary>
        public Dictionary<string, string> ApplicationConfiguration { get; set; }

        public Dictionary<string, Dictionary<string, Dictionary<string, string>>> FeatureResourcePermissions { get; set; }

        public string[] InfrastructureAccessControls { get; set; }
    }
}
