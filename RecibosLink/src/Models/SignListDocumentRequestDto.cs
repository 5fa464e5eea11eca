namespace RecibosLink.Models
{
    /// <summary>The payload of a sign-list: link; OperationId is a GUID.</summary>
    public class SignListDocumentRequestDto
    {
        public string UserId { get; set; }
        public string CompanyId { get; set; }
        public string OperationId { get; set; }
    }
}
