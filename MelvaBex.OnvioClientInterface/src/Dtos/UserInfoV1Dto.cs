/*
 * User summary with a GUID string, first and last name, and an IsCurrentUser flag;
 * ProjectExistsProjectV1Dto uses it for CreatedBy and ModifiedBy.
 */
namespace MelvaBex.OnvioClientInterface.Dtos
{
    using MelvaBex.OnvioClientInterface.Dtos;
    using Newtonsoft.Json;

    public class UserInfoV1Dto
    {
        [JsonProperty("userGuid")]
        public string UserGuid { get; set; }

        [JsonProperty("isCurrentUser")]
        public bool IsCurrentUser { get; set; }

        [JsonProperty("lastName")]
        public string LastName { get; set; }

        [JsonProperty("firstName")]
        public string FirstName { get; set; }
    }
}
