using System.IO;
using System.Reflection;
using MelvaBex.Bcl.Core.Diagnostics;
using Xunit;

namespace Backend.Tests.BclCore
{
    [Collection("log4net")]
    public class SessionVerboseTests
    {
        [Fact]
        public void SessionRecordsGoToTheFileOfTheirSession()
        {
            var first = Log4NetConfig.TempFile("session_start_xml.log");
            Log4NetConfig.Configure($@"<appender name=""SessionVerboseLoggingAppender"" type=""log4net.Appender.FileAppender""><file value=""{first}"" />
                    <layout type=""Cobalt.Infrastructure.Logging.LogRecordXMLLayout, Cobalt.Infrastructure.Logging"" /></appender>
                <logger name=""SessionVerboseLogging"" additivity=""false""><level value=""ALL"" /><appender-ref ref=""SessionVerboseLoggingAppender"" /></logger>");
            var caller = MethodBase.GetCurrentMethod();
            ApplicationLogger.LogSessionVerbose(ApplicationLogger.CreateStandardLogRecord("Session.One", caller), "s42");
            ApplicationLogger.LogSessionVerbose(ApplicationLogger.CreateStandardLogRecord("Session.Two", caller), "s43");
            var s42 = Path.Combine(Path.GetDirectoryName(first), "session_s42_xml.log");
            var s43 = Log4NetConfig.Read(Path.Combine(Path.GetDirectoryName(first), "session_s43_xml.log"));
            Assert.Contains("<key>Session.One</key>", File.ReadAllText(s42));
            Assert.DoesNotContain("Session.One", s43);
            Assert.Contains("<key>Session.Two</key>", s43);
        }
    }
}
