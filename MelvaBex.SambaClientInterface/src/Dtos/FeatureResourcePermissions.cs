/*
 * Holds feature and resource permissions as flags plus a nested string map.
 */
using System.Collections.Generic;

namespace MelvaBex.SambaClientInterface.Dtos
{
    public class FeatureResourcePermissions
    {     
        public bool Empty { get; set; }
        public bool StaffEnabled { get; set; }
        /// <summary>
        /// The outer key selects an inner string-to-string map; the property is null unless set.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> FeatureResourcePermissionsMap { get; set; }
        public bool ClientEnabled { get; set; }        
    }
}
