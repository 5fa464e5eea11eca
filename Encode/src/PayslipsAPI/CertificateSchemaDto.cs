/*
 * A certificate schema record: numeric Id, a Code text and a Description.
 */
namespace Encode.PayslipsAPI
{
    public class CertificateSchemaDto
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
    }
}
