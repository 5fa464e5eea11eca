/*
 * Turns two bound commands into events. Submitting wraps the command parameter, read as a string,
 * in SubmitEventArgs for SubmitSuccessful subscribers. Cancelling raises Cancel. Both paths go
 * through RouteSubmitEvent.
 */
using CymeDex.DMS.CertificateSchema.interfaces;
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace CymeDex.DMS.CertificateSchema
{
    public class CertSchemaViewModel : ICertSchemaViewModel, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;


        #region contructors
        public CertSchemaViewModel()
        {
            SubmitCommand = new CommandHandler(delegate (object p)
            {
                // A parameter that is not a string reaches DoSubmit as null rather than throwing.
                DoSubmit(p as string);
            }, null);
            CancelCommand = new CommandHandler(delegate (object p)
            {
                DoCancel(p as string);
            }, null);
        }
        #endregion

        #region Properties
        public ICommand SubmitCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }
        #endregion

        #region EVENTS
        public event EventHandler<SubmitEventArgs> SubmitSuccessful;

        public event EventHandler<SubmitEventArgs> Cancel;
        #endregion

        #region Events 
        private void RouteSubmitEvent(EventHandler<SubmitEventArgs> eventHandler, SubmitEventArgs args = null)
        {
            // With no subscribers attached, the null-conditional call does nothing.
            eventHandler?.Invoke(this, args);
        }
        #endregion

        #region Methods 
        private void DoSubmit(string certSchema)
        {
            // An exception from any subscriber is caught and discarded, so later subscribers are
            // skipped but the command does not fail.
            try
            {
                RouteSubmitEvent(SubmitSuccessful, new SubmitEventArgs { CertSchema = certSchema });
            }
            catch
            { }
        }

        private void DoCancel(string p)
        {
            try
            {
                // The parameter p is ignored, and Cancel handlers receive null event args.
                RouteSubmitEvent(Cancel, null);
            }
            catch
            { }
        }
        #endregion
    }
}
