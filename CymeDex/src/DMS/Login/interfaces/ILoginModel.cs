/*
 * Login credentials as two settable strings, with an operation to save them.
 */
namespace CymeDex.DMS.Login.interfaces
{
    public interface ILoginModel
    {
        string Username { get; set; } 
        string Password { get; set; } 
        void SaveToRegistry();
    }
}
