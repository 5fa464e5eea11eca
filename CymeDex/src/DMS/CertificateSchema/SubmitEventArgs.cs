/*
 * Event data carrying a CertSchema string, which stays null until set.
 */
using System;

namespace CymeDex.DMS.CertificateSchema
{
    public class SubmitEventArgs : EventArgs
    {
        public string CertSchema { get; set; }

        public SubmitEventArgs()
        {
        }
    }
}
