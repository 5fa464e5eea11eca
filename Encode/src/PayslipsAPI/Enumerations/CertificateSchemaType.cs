using MelvaBex.Bcl.Core.Utilities;

namespace Encode.PayslipsAPI.Enumerations
{
    /// <summary>
    /// How an employee or company signs: a key file (.pfx), a token (the key stays in the
    /// certificate store, no password asked) or a certificate requested from the web service.
    /// 0 is none.
    /// </summary>
    public enum CertificateSchemaType
    {
        [Text("FILE")]
        File = 1,

        [Text("TOKEN")]
        Token = 2,

        [Text("WEBSERVICE")]
        WebService = 3
    }
}
