/*
 * Response pairing the employee's own status with one status entry per approver.
 */
using System.Collections.Generic;

namespace MelvaBex.SambaClientInterface.Dtos.SelfManagement
{
    public class EmployeeResponseV1Dto
    {
        public EmployeeStatusV1Dto EmployeeStatus{ get; set; }
        public IList<EmployeeStatusV1Dto> ApproversStatus{ get; set; }        
    }
}
