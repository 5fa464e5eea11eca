/*
 * Internal endpoint list for profile services; its one member carries the path /v1/accounts.
 */
using MelvaBex.OnvioClientInterface.Attributes;

namespace MelvaBex.SambaClientInterface.Enumerations
{
    internal enum ProfileServicesExternalServiceUrl
    {
        [ServiceUri("/v1/accounts")]
        AccountsV1,
    }
}
