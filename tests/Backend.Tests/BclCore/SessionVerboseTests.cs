using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using MelvaBex.Bcl.Core.Diagnostics;
using Xunit;

namespace Backend.Tests.BclCore
{
    /// <summary>
    /// Tests in one xUnit collection do not run in parallel, so no other test resets the log4net
    /// configuration mid-test.
    /// </summary>
    [Collection("log4net")]
    public class SessionVerboseTests
    {
        private static string ConfigureSessionAppender()
        {
            var first = Log4NetConfig.TempFile("session_start_xml.log");
            // Only session_start_xml.log is configured. Each session's records go to
            // session_<id>_xml.log in the same folder, as the tests below check.
            Log4NetConfig.Configure($@"<appender name=""SessionVerboseLoggingAppender"" type=""log4net.Appender.FileAppender""><file value=""{first}"" />
                    <layout type=""Cobalt.Infrastructure.Logging.LogRecordXMLLayout, Cobalt.Infrastructure.Logging"" /></appender>
                <logger name=""SessionVerboseLogging"" additivity=""false""><level value=""ALL"" /><appender-ref ref=""SessionVerboseLoggingAppender"" /></logger>");
            return Path.GetDirectoryName(first);
        }

        [Fact]
        public void SessionRecordsGoToTheFileOfTheirSession()
        {
            var folder = ConfigureSessionAppender();
            var caller = MethodBase.GetCurrentMethod();
            ApplicationLogger.LogSessionVerbose(ApplicationLogger.CreateStandardLogRecord("Session.One", caller), "s42");
            ApplicationLogger.LogSessionVerbose(ApplicationLogger.CreateStandardLogRecord("Session.Two", caller), "s43");
            // "s4" is part of the name of the file in use, session_s43_xml.log.
            ApplicationLogger.LogSessionVerbose(ApplicationLogger.CreateStandardLogRecord("Session.Three", caller), "s4");
            var s42 = Path.Combine(folder, "session_s42_xml.log");
            var s4 = Path.Combine(folder, "session_s4_xml.log");
            var s43 = Log4NetConfig.Read(Path.Combine(folder, "session_s43_xml.log"));
            Assert.Contains("<key>Session.One</key>", File.ReadAllText(s42));
            Assert.DoesNotContain("Session.One", s43);
            Assert.Contains("<key>Session.Two</key>", s43);
            Assert.DoesNotContain("Session.Three", s43);
            Assert.Contains("<key>Session.Three</key>", File.ReadAllText(s4));
        }

        [Fact]
        public void SessionsLoggedAtOnceKeepToTheirOwnFiles()
        {
            var folder = ConfigureSessionAppender();
            var caller = MethodBase.GetCurrentMethod();
            // 400 records are written from parallel threads, 200 for each of two sessions.
            Parallel.For(0, 400, i => ApplicationLogger.LogSessionVerbose(ApplicationLogger.CreateStandardLogRecord("Session." + i % 2, caller), "p" + i % 2));
            Log4NetConfig.Read(Path.Combine(folder, "session_p0_xml.log"));
            for (var id = 0; id < 2; id++)
            {
                var text = File.ReadAllText(Path.Combine(folder, $"session_p{id}_xml.log"));
                Assert.Equal(200, Regex.Matches(text, $"<key>Session.{id}</key>").Count);
                // Every <key> in the file belongs to its own session, so no record strays or goes
                // missing.
                Assert.Equal(200, Regex.Matches(text, "<key>").Count);
            }
        }
    }
}
