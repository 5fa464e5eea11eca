/*
 * Text strings of the payslip URL placeholders, spelled with braces exactly as in the
 * SavePayslipsV5 template; for example, {isPatagonia} appears after isPatagonia= in the query.
 */
using MelvaBex.OnvioClientInterface.Attributes;

namespace MelvaBex.SambaClientInterface.Enumerations
{
    internal enum SambaPayslipsServicesUrlParamTypes
    {
        [Text("{checkMigrationIndex}")]
        CheckMigrationIndex,
        [Text("{isSignatureEnabled}")]
        IsSignatureEnabled,
        [Text("{isPatagonia}")]
        IsPatagonia,
        [Text("{signCompany}")]
        SignCompany
    }
}
