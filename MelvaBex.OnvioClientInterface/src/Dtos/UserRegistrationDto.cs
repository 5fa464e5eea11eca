/*
 * Registration payload of company id, contact id and email under camelCase keys; none of the
 * strings is validated here.
 */
using MelvaBex.Bcl.Core.Extensions;

namespace MelvaBex.OnvioClientInterface.Dtos
{
    using Newtonsoft.Json;

    public class UserRegistrationDto
    {
        [JsonProperty("companyId")]
        public string CompanyId { get; set; }

        [JsonProperty("contactId")]
        public string ContactId { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }
    }
}
