/*
 * Contract for a model holding username and password strings, with a save operation.
 */
namespace CymeDex.DMS.CertificatePassword.interfaces
{
    public interface ICertPassModel
    {
        string Username { get; set; } 
        string Password { get; set; } 
        void SaveToRegistry();
    }
}
