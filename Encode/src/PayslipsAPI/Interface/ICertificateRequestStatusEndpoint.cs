namespace Encode.PayslipsAPI.Interface
{
    /// <summary>
    /// The certificate status of an employee and of the session's company on the payslip service.
    /// The token is taken bare or with its "UDSLongToken " prefix.
    /// </summary>
    public interface ICertificateRequestStatusEndpoint
    {
        CertificateRequestStatusV1Dto Get(string employeeId, string token);

        CertificateRequestStatusV1Dto Update(CertificateRequestStatusV1Dto certificateRequestStatus, string token);

        CertificateStatusRequestCompanyV1Dto GetCertificateCompany(string token);

        CertificateStatusRequestCompanyV1Dto UpdateCertificateCompany(CertificateStatusRequestCompanyV1Dto certificateStatus, string token);
    }
}
