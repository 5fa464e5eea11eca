/*
 * Login contract: a command plus success and failure events.
 */
using System;
using System.Windows.Input;
namespace CymeDex.DMS.Login.interfaces
{
    public interface ILoginViewModel
    {
        string Username { get; set; }

        /// <summary>
        /// Write-only, so callers can set the password but never read it back.
        /// </summary>
        string Password { set; }

        ICommand LoginCommand { get; }

        event EventHandler<LoginEventArgs> LoginSuccessful;

        event EventHandler<LoginEventArgs> LoginFail;
    }
}
