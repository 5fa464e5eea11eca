using System;
using System.Threading;
using System.Windows.Input;
using System.Windows.Threading;

namespace CymeDex.DMS.Login
{
    /// <summary>
    /// Shows the wait cursor over the application until disposed. Only a thread running a WPF
    /// dispatcher has a cursor to change; elsewhere this does nothing.
    /// </summary>
    public sealed class WaitCursor : IDisposable
    {
        private readonly bool _onUiThread;
        private object _previous;

        public WaitCursor()
        {
            _onUiThread = Dispatcher.FromThread(Thread.CurrentThread) != null;
            if (_onUiThread)
                SetWait();
        }

        public void Dispose()
        {
            if (_onUiThread)
                Restore();
        }

        private void SetWait()
        {
            _previous = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
        }

        private void Restore()
        {
            Mouse.OverrideCursor = (Cursor)_previous;
        }
    }
}
