/*
 * Groups a project, a folder name and document locators, with a flag for sharing them with the
 * employee.
 */
using System.Collections.Generic;

namespace MelvaBex.SambaClientInterface.Dtos
{
    public class EmployeeDocumentV1Dto
    {
        public EmployeeProjectV1Dto Project { get; set; }

        public string FolderName { get; set; }

        public IList<DocumentLocatorV1Dto> DocumentLocatorList { get; set; }

        public bool ShareWithEmployee { get; set; }
    }
}
