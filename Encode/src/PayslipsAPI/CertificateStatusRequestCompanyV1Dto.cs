using System;

namespace Encode.PayslipsAPI
{
    /// <summary>
    /// The company's certificate status; the certificate travels as base64 in CertificateBase64.
    /// </summary>
    public class CertificateStatusRequestCompanyV1Dto
    {
        public byte[] Certificate { get; set; }
        public string CertificateBase64 { get; set; }
        public CertificateSchemaDto CertificateSchema { get; set; }
        public CertificateStatusDto CertificateStatus { get; set; }
        public DateTime ExpirationDate { get; set; }
    }
}
