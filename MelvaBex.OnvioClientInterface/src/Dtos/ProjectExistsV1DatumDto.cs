/*
 * Pairs an Exists flag with a project record; the project is null if its key is absent.
 */
namespace MelvaBex.OnvioClientInterface.Dtos
{
    using Newtonsoft.Json;

    public class ProjectExistsV1DatumDto
    {
        [JsonProperty("project")]
        public ProjectExistsProjectV1Dto Project { get; set; }

        [JsonProperty("exists")]
        public bool Exists { get; set; }

    }
}
