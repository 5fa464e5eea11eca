/*
 * Response carrying the URL returned for an SSO token request.
 */
namespace MelvaBex.SambaClientInterface.Dtos
{
    public class SsoTokenResponseV1Dto
    {
        public string Url { get; set; }
    }
}
