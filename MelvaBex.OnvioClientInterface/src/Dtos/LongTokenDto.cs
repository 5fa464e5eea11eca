/*
 * Holds one token string, read from the JSON key LongToken.
 */
namespace MelvaBex.OnvioClientInterface.Dtos
{
    using Newtonsoft.Json;

    public class LongTokenDto
    {
        [JsonProperty("LongToken")]
        public string Token { get; set; }
    }
}
