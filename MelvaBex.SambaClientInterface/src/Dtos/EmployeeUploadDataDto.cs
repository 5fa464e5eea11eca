/*
 * Ties a list of document ids to one project id and one folder id.
 */
using System.Collections.Generic;

namespace MelvaBex.SambaClientInterface.Dtos
{
    public class EmployeeUploadDataDto
    {
        public string ProjectId { get; set; }

        public string FolderId { get; set; }

        public IList<string> DocumentIds { get; set; }
    }
}
