/*
 * Internal payslip save endpoint whose template has four brace placeholders, two in the path and
 * two in the query, matching SambaPayslipsServicesUrlParamTypes.
 */
using MelvaBex.OnvioClientInterface.Attributes;

namespace MelvaBex.SambaClientInterface.Enumerations
{
    internal enum SambaPayslipsServicesExternalServiceUrl
    {
        [ServiceUri("/v1/payslip/save-payslip-v5/check-migration-index/{checkMigrationIndex}/is-signature-enabled/{isSignatureEnabled}?isPatagonia={isPatagonia}&signCompany={signCompany}")]
        SavePayslipsV5
    }
}
