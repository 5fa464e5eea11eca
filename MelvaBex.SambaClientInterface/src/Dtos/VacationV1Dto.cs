/*
 * A vacation: employee, year, dates, business days, amount, container, chosen option and history.
 */
using MelvaBex.SambaClientInterface.Dtos.SelfManagement;
using System;
using System.Collections.Generic;

namespace MelvaBex.SambaClientInterface.Dtos
{
    public class VacationV1Dto :BaseDto
    {
        /// <summary>
        /// Value-type fields are never null: an unset EmployeeId is Guid.Empty and unset dates are
        /// DateTime.MinValue.
        /// </summary>
        public Guid EmployeeId { get; set; }
        public int BelongToYear { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public int BusinessDays { get; set; }
        public IList<VacationHistoryV1Dto> History { get; set; }
        public SelfManagementOptionV1Dto SelfManagementOption { get; set; }
        public double Amount { get; set; }
        public Guid ContainerId { get; set; }       
    }
}
