/*
 * Reports one employee document upload: the document, its project and folder ids, the resulting
 * document ids, and a status with a message.
 */
using System.Collections.Generic;

namespace MelvaBex.SambaClientInterface.Dtos
{
    public class EmployeeUploadDocumentResponseV1Dto
    {
        public EmployeeDocumentV1Dto EmployeeDocument { get; set; }
        public string ProjectId { get; set; }
        public string FolderId { get; set; }
        public IList<string> DocumentIds { get; set; }
        public string Status { get; set; }
        public string Message { get; set; }
    }
}
