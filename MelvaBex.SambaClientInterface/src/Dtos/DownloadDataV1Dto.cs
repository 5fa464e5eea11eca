/*
 * Identifies a document to download by its document id and container id.
 */
namespace MelvaBex.SambaClientInterface.Dtos
{
    public class DownloadDataV1Dto
    {
        public string DocumentId { get; set; }

        public string ContainerId { get; set; }
    }
}
