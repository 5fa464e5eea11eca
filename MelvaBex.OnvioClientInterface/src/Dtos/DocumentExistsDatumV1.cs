/*
 * One entry of a document-exists response: an id, a name and an Exists flag; an absent exists key
 * deserializes as false.
 */
namespace MelvaBex.OnvioClientInterface.Dtos
{
    using MelvaBex.OnvioClientInterface.Dtos;
    using Newtonsoft.Json;

    public class DocumentExistsDatumV1
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
        
        [JsonProperty("exists")]
        public bool Exists { get; set; }
    }
}
