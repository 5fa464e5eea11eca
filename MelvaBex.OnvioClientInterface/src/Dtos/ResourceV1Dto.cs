/*
 * One named resource with a message; the Status property reads the JSON key state, not status.
 */
namespace MelvaBex.OnvioClientInterface.Dtos
{
    using Newtonsoft.Json;

    public class ResourceV1Dto
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("state")]
        public string Status { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
