/*
 * Same members as the password and login models: username, password, save.
 */
namespace CymeDex.DMS.CertificateSchema.interfaces
{
    public interface ICertSchemaModel
    {
        string Username { get; set; } 
        string Password { get; set; } 
        void SaveToRegistry();
    }
}
