/*
 * A note attached to an entity within a company. It records who created it and from which product,
 * its text, number, type, parent link and deleted flag.
 */
namespace Encode.PayslipsAPI
{
    public class CommentV1Dto
    {
        public string CompanyId { get; set; }
        public string CreatedByContactId { get; set; }
        public string CreatedByProduct { get; set; }
        public string EntityId { get; set; }
        public bool IsDeleted { get; set; }
        public string NoteData { get; set; }
        public int NoteNumber { get; set; }
        public string NoteType { get; set; }
        public string Parent { get; set; }
    }
}
