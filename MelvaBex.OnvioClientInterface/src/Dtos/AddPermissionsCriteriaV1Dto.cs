/*
 * Serializable criteria with the strings Role, MemberId and MemberType and the two flags
 * CascadePermissions and Notify; each JSON key is spelled exactly like its property, capitals
 * included.
 */
namespace MelvaBex.OnvioClientInterface.Dtos
{
    using MelvaBex.OnvioClientInterface.Dtos;
    using Newtonsoft.Json;

    public class AddPermissionsCriteriaV1Dto
    {
        [JsonProperty("Role")]
        public string Role { get; set; }

        [JsonProperty("MemberId")]
        public string MemberId { get; set; }

        [JsonProperty("MemberType")]
        public string MemberType { get; set; }

        [JsonProperty("CascadePermissions")]
        public bool CascadePermissions { get; set; }

        [JsonProperty("Notify")]
        public bool Notify { get; set; }
    }
}
