/*
 * A certificate status, made of a Code text and a Description.
 */
namespace Encode.PayslipsAPI
{
    public class CertificateStatusDto
    {
        public string Code { get; set; }
        public string Description { get; set; }
    }
}
