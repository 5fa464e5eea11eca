/*
 * Submit and cancel commands, with both events using SubmitEventArgs from the enclosing
 * CertificateSchema namespace.
 */
using System;
using System.Windows.Input;

namespace CymeDex.DMS.CertificateSchema.interfaces
{
    public interface ICertSchemaViewModel
    {
        ICommand SubmitCommand { get; }

        ICommand CancelCommand { get; }

        event EventHandler<SubmitEventArgs> SubmitSuccessful;

        event EventHandler<SubmitEventArgs> Cancel;
    }
}
