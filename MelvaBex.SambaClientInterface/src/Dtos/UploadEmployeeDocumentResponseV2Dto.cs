/*
 * Bulk upload summary: per-employee process results plus success and failure counts.
 */
using System.Collections.Generic;

namespace MelvaBex.SambaClientInterface.Dtos
{
    public class UploadEmployeeDocumentResponseV2Dto
    {
        public IList<EmployeeUploadProcessV1Dto> Employees { get; set; }
        public int Success { get; set; }
        public int Fails { get; set; }
    }
}
