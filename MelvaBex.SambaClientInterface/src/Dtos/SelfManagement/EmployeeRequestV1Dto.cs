/*
 * Request body naming an employee, their approvers and the options requested.
 */
using System.Collections.Generic;

namespace MelvaBex.SambaClientInterface.Dtos.SelfManagement
{
    public class EmployeeRequestV1Dto
    {
        public EmployeeV1Dto Employee{ get; set; }
        /// <summary>
        /// Approvers and Options are virtual, but Employee is not.
        /// </summary>
        public virtual IList<EmployeeV1Dto> Approvers { get; set; }
        public virtual IList<OptionV1Dto> Options { get; set; }
    }
}
