/*
 * Permission payload with empty, staff and client flags and a two-level map in which each outer
 * key leads to an inner dictionary of string pairs; the map's JSON key is PascalCase while the
 * flags use camelCase.
 */
namespace MelvaBex.OnvioClientInterface.Dtos
{
    using System.Collections.Generic;

    using Newtonsoft.Json;

    public class FeatureResourcePermissionsDto
    {
        [JsonProperty("empty")]
        public bool Empty { get; set; }

        [JsonProperty("staffEnabled")]
        public bool StaffEnabled { get; set; }

        [JsonProperty("FeatureResourcePermissionsMap")]
        public Dictionary<string, Dictionary<string, string>> FeatureResourcePermissionsMap { get; set; }

        [JsonProperty("clientEnabled")]
        public bool ClientEnabled { get; set; }
    }
}
