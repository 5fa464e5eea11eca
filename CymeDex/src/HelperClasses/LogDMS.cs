using System;
using System.Diagnostics;

namespace DMSEndpoint.HelperClasses
{
    /// <summary>
    /// Writes trace lines tagged with the calling method's name once EnableLogging has been called;
    /// before that the lines are dropped. Where they go is set by the trace listeners of the
    /// application's configuration.
    /// </summary>
    public class LogDMS
    {
        private static readonly LogDMS _instance = new LogDMS();

        private volatile bool _enabled;

        private LogDMS()
        {
        }

        public static LogDMS Instance => _instance;

        public void EnableLogging()
        {
            _enabled = true;
        }

        public void WriteWithMethodName(string message, string methodName)
        {
            if (!_enabled)
                return;
            Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{methodName}] {message}", "CymeDex");
        }
    }
}
