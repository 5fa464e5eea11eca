/*
 * Request for an SSO token, naming a vertical and a path.
 */
namespace MelvaBex.SambaClientInterface.Dtos
{
    public class SsoTokenModelV1Dto 
    {
        public string Vertical { get; set; }
        public string Path { get; set; }
    }
}
