/*
 * Exercises the log4net layouts and filters of the logging library through ApplicationLogger. Each
 * test writes a fresh file appender configuration for the logger App, logs one or more records,
 * and then reads the file. Reading shuts down the log4net repository, which flushes the file and
 * ends that configuration. Because the configuration is global, the tests share the log4net
 * collection and never run in parallel with the queue tests.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Cobalt.Infrastructure.Logging;
using MelvaBex.Bcl.Core.Diagnostics;
using MelvaBex.Bcl.Core.Exceptions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Backend.Tests.Logging
{
    /// <summary>
    /// Shares one collection with the queue tests, since both reconfigure the same global log4net
    /// state.
    /// </summary>
    [Collection("log4net")]
    public class LayoutFilterTests
    {
        /// <summary>
        /// The method passed to every logging call as the origin of the record.
        /// </summary>
        private static readonly MethodBase Caller = MethodBase.GetCurrentMethod();

        [Fact]
        public void XmlLayoutRendersTheRecordWithItsValues()
        {
            var path = Log4NetConfig.ConfigureFile(@"<layout type=""Cobalt.Infrastructure.Logging.LogRecordXMLLayout, Cobalt.Infrastructure.Logging"" />");
            // Each entry of the values dictionary becomes its own element, named after the key, in
            // the XML record.
            ApplicationLogger.LogInfo(Caller, "Orders.Created", "order <1> created", new Dictionary<string, object> { { "orderId", 42 } });
            var text = Log4NetConfig.Read(path);
            Assert.Contains("<logrecord>", text);
            Assert.Contains("<key>Orders.Created</key>", text);
            Assert.Contains("<orderId>42</orderId>", text);
            Assert.Contains("<level>INFO</level>", text);
            // Markup in the message is escaped, so the text stays well-formed XML.
            Assert.Contains("order &lt;1&gt; created", text);
        }

        [Fact]
        public void JsonLayoutRendersTheRecordAsJson()
        {
            var path = Log4NetConfig.ConfigureFile(@"<layout type=""Cobalt.Infrastructure.Logging.LogRecordJSONLayout, Cobalt.Infrastructure.Logging""><AddRequestValues value=""true"" /></layout>");
            ApplicationLogger.LogWarning(Caller, "Orders.Late", "late");
            // The trimmed file must hold exactly one JSON object, one record, for JObject.Parse to
            // succeed.
            var record = JObject.Parse(Log4NetConfig.Read(path).Trim());
            // Searching the whole JSON text finds the key and level wherever the layout places
            // them.
            var flat = record.ToString();
            Assert.Contains("Orders.Late", flat);
            Assert.Contains("WARN", flat);
        }

        [Fact]
        public void ObsoleteCustomerErrorMarksTheRecordCustomerFacing()
        {
            var record = new LogRecord("Orders.Failed");
#pragma warning disable CS0618
            record.putCustomerError();
#pragma warning restore CS0618
            // The obsolete call sets the customer-error flag, which the XML output writes as Y.
            Assert.Contains("<custErr>Y</custErr>", record.getString(LogRecord.OUTPUT_TYPE.XML));
        }

        [Fact]
        public void ErrorWithAnExceptionIsLoggedOnce()
        {
            var path = Log4NetConfig.ConfigureFile(@"<layout type=""Cobalt.Infrastructure.Logging.LogRecordXMLLayout, Cobalt.Infrastructure.Logging"" />");
            var exception = new MelvaBexBaseException("boom");
            // The first call logs the exception and sets its IsLogged flag.
            ApplicationLogger.LogError("first", Caller, LogRecordCategory.Application, LogRecordSubcategory.General, exception);
            // The exception already carries IsLogged, so this record is not written.
            ApplicationLogger.LogError("second", Caller, LogRecordCategory.Application, LogRecordSubcategory.General, exception);
            var text = Log4NetConfig.Read(path);
            Assert.True(exception.IsLogged);
            Assert.Contains("first", text);
            Assert.DoesNotContain("second", text);
            Assert.Contains("boom", text);
        }

        [Fact]
        public void WebExceptionDetailsMaskSensitiveHeaders()
        {
            var data = new WebExceptionAdditionalData { RequestUri = "http://host/api", RequestMethod = "GET", RequestHeaders = new Dictionary<string, string> { { "Authorization", "secret" }, { "Accept", "json" } } };
            // The wrapped web exception is found as the inner exception, and its request details
            // are added to the text.
            var details = ApplicationLogger.GetAdditionalExceptionDetails(new Exception("outer", new MelvaBexWebException("inner", System.Net.HttpStatusCode.NotFound, data)));
            Assert.Contains("Inner Exception Verbose Logging:", details);
            Assert.Contains("Status Code: NotFound", details);
            // The Authorization header value is replaced by *** while other headers keep their
            // values.
            Assert.Contains("Authorization: ***", details);
            Assert.Contains("Accept: json", details);
        }

        /// <summary>
        /// Case 1 accepts a LogRecord of the matching type. Case 2 names a type that does not
        /// match, and the record is dropped. Case 3 matches but does not accept, and the record is
        /// denied.
        /// </summary>
        [Theory]
        [InlineData("Cobalt.Infrastructure.Logging.LogRecord, Cobalt.Infrastructure.Logging", true, "Orders.Kept")]
        [InlineData("System.String", true, "")]
        [InlineData("Cobalt.Infrastructure.Logging.LogRecord, Cobalt.Infrastructure.Logging", false, "")]
        public void ClassFilterAcceptsOrDeniesByMessageType(string className, bool acceptOnMatch, string expected)
        {
            var path = Log4NetConfig.ConfigureFile(@"<layout type=""Cobalt.Infrastructure.Logging.LogRecordXMLLayout, Cobalt.Infrastructure.Logging"" />",
                $@"<filter type=""Cobalt.Infrastructure.Logging.ClassFilter, Cobalt.Infrastructure.Logging""><ClassNameFilter value=""{className}"" /><AcceptOnMatch value=""{acceptOnMatch}"" /></filter>");
            ApplicationLogger.LogInfo(Caller, "Orders.Kept", "x");
            var text = Log4NetConfig.Read(path);
            if (expected.Length == 0)
                Assert.DoesNotContain("Orders.Kept", text);
            else
                Assert.Contains(expected, text);
        }

        /// <summary>
        /// Each case compares the record's value eu-west with case ignored: exact match by default,
        /// or ending or containing when that mode is enabled. The value east matches in no mode.
        /// </summary>
        [Theory]
        [InlineData("EU-West", "", true)]     // equal, ignoring case
        [InlineData("west", "<EndsWithString value=\"true\" />", true)]
        [InlineData("u-w", "<ContainsString value=\"true\" />", true)]
        [InlineData("east", "", false)]
        public void NameValueFilterMatchesTheRecordValue(string value, string mode, bool logged)
        {
            // The DenyAllFilter that follows drops any event the name-value filter does not
            // accept, so only a match gets written.
            var path = Log4NetConfig.ConfigureFile(@"<layout type=""Cobalt.Infrastructure.Logging.LogRecordXMLLayout, Cobalt.Infrastructure.Logging"" />",
                $@"<filter type=""Cobalt.Infrastructure.Logging.LogRecordNameValueMatchFilter, Cobalt.Infrastructure.Logging""><IgnoreCase value=""true"" /><Name value=""region"" /><Value value=""{value}"" />{mode}<AcceptOnMatch value=""true"" /></filter>
                  <filter type=""log4net.Filter.DenyAllFilter"" />");
            ApplicationLogger.LogInfo(Caller, "Orders.Region", "x", new Dictionary<string, object> { { "region", "eu-west" } });
            Assert.Equal(logged, Log4NetConfig.Read(path).Contains("Orders.Region"));
        }

        [Fact]
        public void NameValueFilterDeniesMessagesThatAreNoLogRecord()
        {
            // The pattern layout writes the raw message, so a plain string would be visible if it
            // passed.
            var path = Log4NetConfig.ConfigureFile(@"<layout type=""log4net.Layout.PatternLayout""><conversionPattern value=""%message%newline"" /></layout>",
                @"<filter type=""Cobalt.Infrastructure.Logging.LogRecordNameValueMatchFilter, Cobalt.Infrastructure.Logging""><Name value=""a"" /><Value value=""b"" /></filter>");
            // A message that is a plain string, not a LogRecord, is denied outright.
            log4net.LogManager.GetLogger("App").Info("plain text");
            // A LogRecord without the value "a" still gets through, because there is no
            // DenyAllFilter after this filter.
            ApplicationLogger.LogInfo(Caller, "Orders.Other", "x");
            var text = Log4NetConfig.Read(path);
            Assert.DoesNotContain("plain text", text);
            Assert.Contains("Orders.Other", text);
        }
    }
}
