namespace RecibosLink.Models
{
    /// <summary>The payload of a generate: link.</summary>
    public class GenerateCertificateRequestDto
    {
        public string UserId { get; set; }
        public string CompanyId { get; set; }
    }
}
