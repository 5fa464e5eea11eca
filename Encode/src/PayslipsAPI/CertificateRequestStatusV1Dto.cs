using System;

namespace Encode.PayslipsAPI
{
    /// <summary>
    /// An employee's certificate status as the payslip service keeps it: the PKCS#12 bytes (null
    /// without a certificate), the schema and the status.
    /// </summary>
    public class CertificateRequestStatusV1Dto
    {
        public string Id { get; set; }
        public string CompanyId { get; set; }
        public string EmployeeId { get; set; }
        public byte[] Certificate { get; set; }
        public CertificateSchemaDto CertificateSchema { get; set; }
        public CertificateStatusDto CertificateStatus { get; set; }
        public DateTime DateOfExpiration { get; set; }
        public bool Expired { get; set; }
    }
}
