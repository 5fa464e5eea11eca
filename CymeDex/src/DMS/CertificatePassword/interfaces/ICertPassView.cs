/*
 * View contract: clear the password field, plus ShowFirst and HideFirst calls.
 */
namespace CymeDex.DMS.CertificatePassword.interfaces
{
    public interface ICertPassView
    {
        void ClearPasswordField();
        void ShowFirst();
        void HideFirst();
    }
}
