using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Win32;

namespace CymeDex.DMS
{
    /// <summary>
    /// Raises Changed when a value under the watched key is added, changed or removed. It compares
    /// the key's values on a timer.
    /// </summary>
    public class RegistryChangeWatcher
    {
        public enum RootHKey
        {
            HKeyCurrentUser
        }

        private const int PollMilliseconds = 500;

        private readonly RegistryKey _root;
        private readonly string _keyPath;
        private Timer _timer;
        private Dictionary<string, string> _values;
        private int _polling;

        public RegistryChangeWatcher(RootHKey root, string keyPath)
        {
            _root = Registry.CurrentUser;
            _keyPath = keyPath;
        }

        public event EventHandler<RegistryChangeEventArgs> Changed;

        public void Start()
        {
            if (_timer != null)
                return;
            _values = ReadValues();
            _timer = new Timer(Poll, null, PollMilliseconds, PollMilliseconds);
        }

        private void Poll(object state)
        {
            // A tick that finds the previous one still running is skipped.
            if (Interlocked.Exchange(ref _polling, 1) == 1)
                return;
            try
            {
                var values = ReadValues();
                if (values.Count == _values.Count && values.All(v => _values.TryGetValue(v.Key, out var old) && old == v.Value))
                    return;
                _values = values;

                var args = new RegistryChangeEventArgs(this);
                Changed?.Invoke(this, args);
                if (args.Stop)
                {
                    _timer.Dispose();
                }
            }
            catch (Exception e)
            {
                // A failing listener must not end the process from the timer thread.
                DMSEndpoint.HelperClasses.LogDMS.Instance.WriteWithMethodName($"Exception occurred while watching the registry:\n\n{e.Message}", "Poll");
            }
            finally
            {
                Interlocked.Exchange(ref _polling, 0);
            }
        }

        /// <summary>
        /// Each value as text (binary values in base 64); empty while the key is absent.
        /// </summary>
        private Dictionary<string, string> ReadValues()
        {
            var values = new Dictionary<string, string>();
            lock (RegistryAccessor.Sync)
            using (var key = _root.OpenSubKey(_keyPath))
            {
                if (key == null)
                    return values;
                foreach (var name in key.GetValueNames())
                {
                    var value = key.GetValue(name);
                    values[name] = value is byte[] bytes ? Convert.ToBase64String(bytes)
                        : value is string[] lines ? string.Join("\n", lines)
                        : Convert.ToString(value);
                }
            }
            return values;
        }
    }
}
