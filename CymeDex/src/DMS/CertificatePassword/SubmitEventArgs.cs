/*
 * Carries the password text from the submit command to its listeners.
 */
namespace CymeDex.DMS.CertificatePassword {

    using System;

    public class SubmitEventArgs : EventArgs {
        public string CertPass { get; set; }
    }
}
