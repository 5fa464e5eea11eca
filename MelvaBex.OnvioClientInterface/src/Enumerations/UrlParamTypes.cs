/*
 * Maps LinkedAccountId to the {linkedAccountId} placeholder used in the session-account paths.
 */
using MelvaBex.Bcl.Core.Utilities;

namespace MelvaBex.OnvioClientInterface.Enumerations {
    internal enum UrlParamTypes {
        [Text("{linkedAccountId}")]
        LinkedAccountId
    }
}
