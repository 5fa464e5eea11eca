/*
 * Carries a sign link's values as settable properties: four string identifiers, a disagreement
 * text and one boolean flag, which default to null or false.
 */
namespace RecibosLink.Models
{
    /// <summary>The payload of a sign: link.</summary>
    public class SignDocumentRequestDto
    {
        public string UserId { get; set; }
        public string CompanyId { get; set; }
        public string FolderId { get; set; }
        public string DocumentId { get; set; }
        public string DisagreementComment { get; set; }
        public bool IsPatagonia { get; set; }
    }
}
