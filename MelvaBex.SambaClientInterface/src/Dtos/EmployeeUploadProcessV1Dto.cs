/*
 * Pairs one employee with a list of per-process status results.
 */
using System.Collections.Generic;

namespace MelvaBex.SambaClientInterface.Dtos
{
    public class EmployeeUploadProcessV1Dto
    {
        public IList<ProcessInformationV1Dto> Processes { get; set; }
        public EmployeePayslipV1Dto Employee { get; set; }
    }
}
