using System;
using System.Windows.Input;

namespace CymeDex.DMS.CertificatePassword.interfaces
{
    /// <summary>
    /// Submit and cancel end the dialog; both events use CertificatePassword.SubmitEventArgs, whose
    /// CertPass carries the password on submit.
    /// </summary>
    public interface ICertPassViewModel
    {
        ICommand SubmitCommand { get; }

        ICommand CancelCommand { get; }

        event EventHandler<SubmitEventArgs> SubmitSuccessful;

        event EventHandler<SubmitEventArgs> Cancel;
    }
}
