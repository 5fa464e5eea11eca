using System;

namespace MelvaBex.SambaClientInterface.Dtos
{
    /// <summary>
    /// One employee's payslip in an upload: the zip entry that holds it and the upload process date.
    /// </summary>
    public class EmployeePayslipV1Dto
    {
        public string EmployeeId { get; set; }

        public string PayrollFileName { get; set; }

        public DateTime DocumentUploadProcessDate { get; set; }
    }
}
