/*
 * Wraps one string mapped to the lowercase JSON key data.
 */
namespace MelvaBex.OnvioClientInterface.Dtos
{
    using Newtonsoft.Json;

    public class ProjectCreateDto
    {
        [JsonProperty("data")]
        public string Data { get; set; }
    }
}
