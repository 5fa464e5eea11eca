/*
 * Carries only the Expand string, serialized under its property name.
 */
namespace MelvaBex.OnvioClientInterface.Dtos
{
    public class PostRequestV1Dto
    {
        public string Expand { get; set; }
    }
}
