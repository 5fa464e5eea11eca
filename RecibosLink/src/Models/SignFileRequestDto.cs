namespace RecibosLink.Models
{
    /// <summary>The payload of a signfile: link.</summary>
    public class SignFileRequestDto
    {
        public string FileId { get; set; }
        public string SignedFolderId { get; set; }
        public string SignedDocumentId { get; set; }
    }
}
