/*
 * User name and password serialized under the lowercase JSON keys username and password.
 */
namespace MelvaBex.OnvioClientInterface.Dtos
{
    using Newtonsoft.Json;

    public class CredentialRequestDto
    {
        [JsonProperty("username")]
        public string UserName { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }
    }
}
