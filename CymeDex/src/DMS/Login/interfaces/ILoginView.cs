/*
 * View contract whose only operation clears the password field.
 */
namespace CymeDex.DMS.Login.interfaces
{
    public interface ILoginView
    {
        void ClearPasswordField();
    }
}
