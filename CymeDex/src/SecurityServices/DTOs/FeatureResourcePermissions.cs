/*
 * Permission data carried inside SessionBindings: enablement flags plus a two-level map of string
 * keys to string values.
 */
using System.Collections.Generic;

namespace CymeDex.SecurityServices.DTOs
{
    public class FeatureResourcePermissions
    {
        public bool Empty { get; set; }
        public bool StaffEnabled { get; set; }
        public Dictionary<string, Dictionary<string, string>> FeatureResourcePermissionsMap { get; set; }
        public bool ClientEnabled { get; set; }
    }
}
