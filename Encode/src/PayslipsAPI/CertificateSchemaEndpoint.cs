/*
 * CertificateSchemaEndpoint implements ICertificateSchemaEndpoint; the interface and this class
 * both have no members.
 */
using Encode.PayslipsAPI.Interface;

namespace Encode.PayslipsAPI
{
    public class CertificateSchemaEndpoint : ICertificateSchemaEndpoint
    {
    }
}
