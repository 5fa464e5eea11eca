using System;
using System.Diagnostics;

namespace SOLRIFEN.Drivers.TaskManager
{
    /// <summary>
    /// Writes the program's trace lines tagged with the calling method's name. Where they go is set
    /// by the trace listeners of the application's configuration.
    /// </summary>
    public class Log
    {
        public static Log Instance { get; } = new Log();

        private Log()
        {
        }

        public void WriteWithMethodName(string message, string methodName)
        {
            Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{methodName}] {message}", "TaskManager");
        }
    }
}
