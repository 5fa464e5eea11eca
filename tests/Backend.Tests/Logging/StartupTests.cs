/*
 * Runs the logging start-up path and the Windows event writer against process-wide state, namely
 * the Application event log and the log4net repository. The initializer test hosts
 * InitializerProgram in an app domain of its own and calls Run across the boundary through
 * MarshalByRefObject. Run returns the configure result, two global log4net properties and the keys
 * of the records held by the memory appender. The test then looks for the start-up message in the
 * event log.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Cobalt.Infrastructure.Logging;
using log4net;
using log4net.Appender;
using MelvaBex.Bcl.Core.Diagnostics;
using Xunit;

namespace Backend.Tests.Logging
{
    [Collection("log4net")]
    public class StartupTests
    {
        /// <summary>
        /// Scans the whole Application log for messages containing the text, so each test needs a
        /// unique text to pick out its own entries.
        /// </summary>
        private static EventLogEntry[] Entries(string text) =>
            new EventLog("Application").Entries.Cast<EventLogEntry>().Where(e => e.Message.Contains(text)).ToArray();

        [Fact]
        public void InitializerStartsLog4NetFromTheConfiguredFile()
        {
            // A program's base directory ends with a separator, which configure() relies on; the test
            // runner's has none, so configure() runs in an app domain of its own, as in a program.
            var setup = new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\') + Path.DirectorySeparatorChar,
                ConfigurationFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile,
            };
            var domain = AppDomain.CreateDomain("initializer", null, setup);
            try
            {
                // The object lives in the new domain, and its Run executes there, so configure()
                // sees the base directory set above.
                var program = (InitializerProgram)domain.CreateInstanceAndUnwrap(typeof(InitializerProgram).Assembly.FullName, typeof(InitializerProgram).FullName);
                Assert.Equal(new[] { "True", "backendtests_1_0", "logs", "Startup.Done" }, program.Run());
            }
            finally
            {
                // Unloading in finally removes the domain even when an assert fails, so its
                // log4net set-up does not outlast the test.
                AppDomain.Unload(domain);
            }
            Assert.NotEmpty(Entries("Logging initialized via " + setup.ApplicationBase + "log4net.tests.config"));
        }

        [Fact]
        public void EventWriterCreatesItsSourceAndWritesToTheApplicationLog()
        {
            WindowsEventWriter.CreateSource();
            Assert.True(EventLog.SourceExists(WindowsEventWriter.SOURCE));
            var text = "event writer test " + Guid.NewGuid();
            WindowsEventWriter.Write(text, EventLogEntryType.Warning);
            WindowsEventWriter.Write(text);
            var entries = Entries(text);
            // Entries come back in the order written: the Warning first, then the call without a
            // type, which is written as Information.
            Assert.Equal(new[] { "Warning", "Information" }, entries.Select(e => e.EntryType.ToString()));
            Assert.All(entries, e => Assert.Equal("CobaltInfrastructure", e.Source));
        }
    }

    /// <summary>Starts logging as a program does, and tells what it found.</summary>
    public class InitializerProgram : MarshalByRefObject
    {
        public string[] Run()
        {
            bool configured = LoggingInitializer.configure();
            ApplicationLogger.LogInfo(MethodBase.GetCurrentMethod(), "Startup.Done", "started");
            // Single throws unless the loaded configuration has exactly one appender named memory.
            var memory = (MemoryAppender)LogManager.GetRepository().GetAppenders().Single(a => a.Name == "memory");
            var keys = memory.GetEvents().Select(e => e.MessageObject).OfType<LogRecord>().Select(r => r.getValue("key"));
            return new[] { configured.ToString(), (string)GlobalContext.Properties["instanceName"], (string)GlobalContext.Properties["appLogDir"] }.Concat(keys).ToArray();
        }
    }
}
