/*
 * Names the document to sign, and its folder, with an IsPatagonia flag.
 */
namespace Encode.PayslipsAPI
{
    public class DocumentSignProcessV1Dto
    {
        public string FolderId { get; set; }
        public string DocumentId { get; set; }
        public bool IsPatagonia { get; set; }
    }
}
