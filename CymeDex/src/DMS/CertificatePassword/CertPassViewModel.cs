/*
 * Exposes submit and cancel commands for entering a certificate password. Executing the submit
 * command raises SubmitSuccessful with the command parameter as the password. Executing the cancel
 * command raises Cancel with null event args.
 */
namespace CymeDex.DMS.CertificatePassword {
    using System;
    using System.ComponentModel;
    using System.Windows.Input;

    using CymeDex.DMS.CertificatePassword.interfaces;

    public class CertPassViewModel : ICertPassViewModel, INotifyPropertyChanged {
        public CertPassViewModel() {
            // The parameter is cast with as, so a non-string parameter reaches DoSubmit as null
            // rather than throwing.
            this.SubmitCommand = new CommandHandler(p => this.DoSubmit(p as string), null);
            this.CancelCommand = new CommandHandler(p => this.DoCancel(p as string), null);
        }

        public ICommand CancelCommand { get; private set; }

        public ICommand SubmitCommand { get; private set; }

        #region ICertPassViewModel Members

        public event EventHandler<SubmitEventArgs> Cancel;

        #endregion

        public event EventHandler<SubmitEventArgs> SubmitSuccessful;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Invokes the delegate only when it has subscribers. The args parameter defaults to null,
        /// and Cancel uses that default.
        /// </summary>
        private void RouteSubmitEvent(EventHandler<SubmitEventArgs> eventHandler, SubmitEventArgs args = null) {
            if (eventHandler != null) {
                eventHandler(this, args);
            }
        }

        private void DoSubmit(string password) {
            try {
                this.RouteSubmitEvent(this.SubmitSuccessful, new SubmitEventArgs { CertPass = password });
            } catch {

            }
        }

        private void DoCancel(string p) {
            try {
                this.RouteSubmitEvent(this.Cancel);
            } catch {

            }
        }
    }
}
