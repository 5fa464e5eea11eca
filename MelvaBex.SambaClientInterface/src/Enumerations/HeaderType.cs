/*
 * Internal header kinds, each paired through a Text attribute with a string; one of them is the
 * application/json media type.
 */
using MelvaBex.OnvioClientInterface.Attributes;

namespace MelvaBex.SambaClientInterface.Enumerations
{
    internal enum HeaderType
    {
        [Text("application/json")]
        ApplicationJson,
        [Text("UDSLongToken")]
        UDSLongToken
    }
}
