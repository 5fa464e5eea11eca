/*
 * Result holding a code and a message under the lowercase JSON keys code and message.
 */
namespace MelvaBex.OnvioClientInterface.Dtos
{
    using Newtonsoft.Json;

    public class ClientAccessResultV1Dto
    {
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
