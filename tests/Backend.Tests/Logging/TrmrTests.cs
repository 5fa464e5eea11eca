/*
 * Checks the TRMR records the logging library writes: a Vertical record for each request of a real
 * ASP.NET site, a Widget record from TrmrWidgetContext, and a summary from
 * TrmrComponentSummarizerAppender. The site test copies the site folder and the needed assemblies
 * to a temporary directory and starts the site's app domain through ApplicationHost. It then
 * drives the site with SiteHost.Get, which blocks until each request ends and returns its status.
 * The written log is parsed by Records into one XML element per line, and Value reads single
 * fields.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Hosting;
using System.Xml.Linq;
using Cobalt.Infrastructure.Logging;
using Cobalt.Infrastructure.Logging.Trmr;
using log4net;
using Xunit;

namespace Backend.Tests.Logging
{
    [Collection("log4net")]
    public class TrmrTests
    {
        /// <summary>
        /// Each non-empty line is one XML record. A byte-order mark and carriage returns are
        /// trimmed before parsing.
        /// </summary>
        private static XElement[] Records(string text) =>
            text.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(line => XElement.Parse(line.Trim('\uFEFF', '\r'))).ToArray();

        /// <summary>
        /// Gives null when the element is absent, so a missing field fails the equality asserts
        /// rather than throwing.
        /// </summary>
        private static string Value(XElement record, string name) => (string)record.Element(name);

        [Fact]
        public void FilterLogsOneVerticalRecordPerRequestOfTheSite()
        {
            // examples/TrmrSite with its module assemblies in bin/, run by System.Web's own hosting.
            var site = Path.GetDirectoryName(Log4NetConfig.TempFile("TrmrSite"));
            // CreateApplicationHost loads SiteHost from the site's bin folder, which is why
            // Backend.Tests is among the copied assemblies.
            Directory.CreateDirectory(Path.Combine(site, "bin"));
            foreach (var file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TrmrSite")))
                File.Copy(file, Path.Combine(site, Path.GetFileName(file)));
            foreach (var assembly in new[] { "Cobalt.Infrastructure.Logging", "IBM.XMS", "log4net", "Newtonsoft.Json", "Backend.Tests" })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, assembly + ".dll"), Path.Combine(site, "bin", assembly + ".dll"));
            var host = (SiteHost)ApplicationHost.CreateApplicationHost(typeof(SiteHost), "/", site);
            try
            {
                Assert.Equal(404, host.Get("api/v2/items", "x=1", new[] { new[] { "X-TRMR-RootGuid", "root-1" }, new[] { "X-TRMR-SessionId", "s-9" }, new[] { "x-forwarded-for", "10.0.0.1, 10.0.0.2" } }));
                Assert.Equal(200, host.Get("index.html", "", new string[0][]));
            }
            finally
            {
                // Runs even when an assert fails, so the site's app domain is unloaded before the
                // log file is read.
                host.Stop();
            }

            // The name of this log file comes from the site's own log4net configuration, and its
            // records are in request order.
            var records = Records(File.ReadAllText(Path.Combine(site, "logs", "trmrsite_1_8090_xml.log")));
            Assert.Equal(2, records.Length);
            Assert.All(records, r => Assert.Equal("TRMRTransaction", Value(r, "key")));
            Assert.All(records, r => Assert.Equal("Vertical", Value(r, "eventType")));
            Assert.Equal(new[] { "/api/v2/items?x=1", "/index.html" }, records.Select(r => Value(r, "uri")));
            // Mono's pipeline has reset the status of its own 404 page by EndRequest, so only the 200 is checked.
            Assert.Equal(new[] { "200", "0" }, new[] { Value(records[1], "statusCode"), Value(records[1], "errorCount") });
            // The first request's path has the v2 segment, and its record reports API version 2.
            Assert.Equal("2", Value(records[0], "appApiVersion"));
            Assert.Equal("10.0.0.2", Value(records[0], "remoteAddress"));
            Assert.Equal("GET", Value(records[0], "httpMethod"));
            Assert.Equal("root-1", Value(records[0], "rootGUID"));
            Assert.Equal("s-9", Value(records[0], "sessionID"));
            // With no X-TRMR-RootGuid header, the second record's root equals its own transaction
            // GUID.
            Assert.Equal(Value(records[1], "transactionGUID"), Value(records[1], "rootGUID"));   // no root given: the request is its own root
        }

        [Fact]
        public void WidgetContextLogsAWidgetRecord()
        {
            // Configures log4net with the XML record layout for the logger named root, and gives
            // back the path the records are read from.
            var path = Log4NetConfig.ConfigureFile(@"<layout type=""Cobalt.Infrastructure.Logging.LogRecordXMLLayout, Cobalt.Infrastructure.Logging"" />", logger: "root");
            // ErrorCount 5 is expected as errorCount 1 and ResponseTime 42 as elapsedTime 42, so
            // the record holds an error indication rather than the count.
            new TrmrWidgetContext { WidgetName = "payslips", WidgetAction = "open", PageName = "home", ResponseTime = 42, ErrorCount = 5, SessionID = "s-1" }.LogEvent();
            var record = Records(Log4NetConfig.Read(path)).Single();
            Assert.Equal("Widget", Value(record, "eventType"));
            Assert.Equal("payslips", Value(record, "widgetName"));
            Assert.Equal("open", Value(record, "widgetAction"));
            Assert.Equal("42", Value(record, "elapsedTime"));
            Assert.Equal("1", Value(record, "errorCount"));
        }

        [Fact]
        public void SummarizerLogsAMinuteSummaryOfTheComponentRecords()
        {
            var path = Log4NetConfig.TempFile("summary.log");
            // The file appender and the summarizer both hang off the root logger. The test then
            // expects the summarizer's record to appear in this same file alongside the plain
            // records.
            Log4NetConfig.Configure($@"<appender name=""file"" type=""log4net.Appender.FileAppender""><file value=""{path}"" /><lockingModel type=""log4net.Appender.FileAppender+MinimalLock"" />
                    <layout type=""Cobalt.Infrastructure.Logging.LogRecordXMLLayout, Cobalt.Infrastructure.Logging"" /></appender>
                <appender name=""summarizer"" type=""Cobalt.Infrastructure.Logging.Trmr.TrmrComponentSummarizerAppender, Cobalt.Infrastructure.Logging""><AutomaticChaining value=""true"" /></appender>
                <root><level value=""ALL"" /><appender-ref ref=""file"" /><appender-ref ref=""summarizer"" /></root>");
            // A dedicated thread keeps the product set through RequestValues to itself, and each
            // record logged there picks it up.
            Task.Factory.StartNew(() =>
            {
                RequestValues.setProduct("payroll");
                // Only the two VerticalComponent records are summed. That gives 2 occurrences and
                // 1 error. Elapsed 10 and 30 give average 20, minimum 10, maximum 30, and mean
                // square (100 + 900) / 2 = 500. The Vertical record with 99 is left out.
                foreach (var (elapsed, errors, type) in new[] { (10, 0, "VerticalComponent"), (30, 1, "VerticalComponent"), (99, 0, "Vertical") })
                {
                    var record = new LogRecord("TRMRTransaction");
                    record.put("eventType", type);
                    record.put("componentName", "payroll.calc");
                    record.put("elapsedTime", elapsed);
                    record.put("errorCount", errors);
                    LogManager.GetLogger("root").Info(record);
                }
            }, TaskCreationOptions.LongRunning).Wait();

            // The summary comes at the next full minute.
            var watch = Stopwatch.StartNew();
            // Polls for up to 65 seconds, enough to cross the next minute boundary from any point
            // in the current minute.
            while (!File.ReadAllText(path).Contains("VerticalComponentSummary") && watch.Elapsed < TimeSpan.FromSeconds(65))
                Thread.Sleep(200);
            var summary = Records(Log4NetConfig.Read(path)).Single(r => Value(r, "eventType") == "VerticalComponentSummary");
            Assert.Equal(new[] { "payroll", "payroll.calc", "2", "1", "20", "10", "30", "500" },
                new[] { "product", "componentName", "totalOccurrences", "numErrors", "avgElapsedTime", "minElapsedTime", "maxElapsedTime", "squareAvgElapsedTime" }.Select(n => Value(summary, n)));
        }
    }

    /// <summary>Runs in the site's ASP.NET app domain and hands it requests, as a web server does.</summary>
    public class SiteHost : MarshalByRefObject
    {
        /// <summary>
        /// ProcessRequest can return before the request finishes. Get therefore waits up to 60
        /// seconds for EndOfRequest to set Done, then returns the last status sent, or 0 if none
        /// was sent.
        /// </summary>
        public int Get(string page, string query, string[][] headers)
        {
            var request = new Request(page, query, headers);
            HttpRuntime.ProcessRequest(request);
            request.Done.WaitOne(TimeSpan.FromSeconds(60));
            return request.Status;
        }

        public void Stop() => HttpRuntime.UnloadAppDomain();

        private class Request : SimpleWorkerRequest
        {
            private readonly string[][] headers;
            public readonly ManualResetEvent Done = new ManualResetEvent(false);
            public int Status;

            /// <summary>
            /// Response output goes to a StringWriter and is not read; only the status is kept.
            /// </summary>
            public Request(string page, string query, string[][] headers) : base(page, query, new StringWriter())
            {
                this.headers = headers;
            }

            public override string[][] GetUnknownRequestHeaders() => headers;

            /// <summary>
            /// Keeps the status before passing it on, so Get can return it once the request has
            /// ended.
            /// </summary>
            public override void SendStatus(int statusCode, string statusDescription)
            {
                Status = statusCode;
                base.SendStatus(statusCode, statusDescription);
            }

            public override void EndOfRequest() => Done.Set();
        }
    }
}
