/*
 * Pair of codes, SubscriberCode and UserCode, mapped to the camel-case JSON keys subscriberCode
 * and userCode.
 */
namespace MelvaBex.OnvioClientInterface.Dtos
{
    using Newtonsoft.Json;

    public class CredentialRequestEcosystemDto
    {
        [JsonProperty("subscriberCode")]
        public string SubscriberCode { get; set; }

        [JsonProperty("userCode")]
        public string UserCode { get; set; }
    }
}
