using System;
using System.Diagnostics;
using System.IO;

namespace Backend.Tests
{
    /// <summary>
    /// Mono keeps the event log in files when MONO_EVENTLOG_TYPE is local:&lt;dir&gt;. It reads the variable
    /// when an EventLog is made (WindowsEventWriter makes its one on first use), so it is set when the
    /// test assembly loads, before any test runs; the folder is this test process's own.
    /// </summary>
    internal static class LocalEventLog
    {
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "backend-tests-eventlog-" + Process.GetCurrentProcess().Id);

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Use() => Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Folder);
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>Lets the compiler emit a module initializer on .NET Framework, which does not declare it.</summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}
