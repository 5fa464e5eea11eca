namespace RecibosLink.Models
{
    /// <summary>The payload of a request: link.</summary>
    public class RequestCertificateRequestDto
    {
        public string UserId { get; set; }
        public string CompanyId { get; set; }
    }
}
