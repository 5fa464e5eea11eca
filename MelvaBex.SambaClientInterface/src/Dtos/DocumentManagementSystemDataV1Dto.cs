/*
 * Describes one stored document by container and document ids, file name, downloaded flag,
 * message, status and a creation date kept as a string.
 */
namespace MelvaBex.SambaClientInterface.Dtos
{
    public class DocumentManagementSystemDataV1Dto
    {
        public string ContainerId { get; set; }

        public string DocumentId { get; set; }

        public string FileName { get; set; }

        public bool IsDownloaded { get; set; }

        public string Message { get; set; }

        public string Status { get; set; }

        public string CreatedDate { get; set; }
    }
}
