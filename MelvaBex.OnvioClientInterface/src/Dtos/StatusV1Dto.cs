/*
 * Overall result string plus an array of per-resource entries; the empty constructor leaves
 * Resources null until deserialization fills it.
 */
namespace MelvaBex.OnvioClientInterface.Dtos
{
    using MelvaBex.OnvioClientInterface.Dtos;
    using Newtonsoft.Json;

    public class StatusV1Dto
    {
        public StatusV1Dto()
        {
        }

        [JsonProperty("result")]
        public string Result { get; set; }

        [JsonProperty("resources")]
        public ResourceV1Dto[] Resources { get; set; }
    }
}
