using System;
using System.Windows.Input;
using CymeDex.DMS.CertificateSchema;

namespace CymeDex.DMS.CertificatePassword.interfaces
{
    /// <summary>
    /// Submit and cancel end the dialog; both events use SubmitEventArgs, so handlers can read
    /// CertSchema either way.
    /// </summary>
    public interface ICertPassViewModel
    {
        ICommand SubmitCommand { get; }

        ICommand CancelCommand { get; }

        event EventHandler<SubmitEventArgs> SubmitSuccessful;

        event EventHandler<SubmitEventArgs> Cancel;
    }
}
