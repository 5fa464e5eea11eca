/*
 * Envelope for document-existence results: an API version string, an id, and a data list of
 * DocumentExistsDatumV1 entries, which is null when the key is absent.
 */
using System.Collections.Generic;

namespace MelvaBex.OnvioClientInterface.Dtos
{
    using MelvaBex.OnvioClientInterface.Dtos;
    using Newtonsoft.Json;

    public class DocumentExistsV1Dto
    {
        [JsonProperty("apiVersion")]
        public string ApiVersion { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("data")]
        public IList<DocumentExistsDatumV1> Data { get; set; }
    }
}
