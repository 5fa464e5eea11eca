/*
 * Declares no members; CertificateSchemaEndpoint implements it as an empty class.
 */
namespace Encode.PayslipsAPI.Interface
{
    public interface ICertificateSchemaEndpoint
    {
    }
}
