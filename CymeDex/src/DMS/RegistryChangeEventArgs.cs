/*
 * Event data naming the RegistryChangeWatcher that raised it, with an Exception and a Stop flag
 * that handlers may set.
 */
using System;

namespace CymeDex.DMS
{
    public class RegistryChangeEventArgs : EventArgs
    {
        public RegistryChangeEventArgs(RegistryChangeWatcher watcher)
        {
            Watcher = watcher;
        }

        public RegistryChangeWatcher Watcher { get; }
        public Exception Exception { get; set; }
        public bool Stop { get; set; }
    }
}
