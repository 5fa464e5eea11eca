/*
 * Writes a few records through ApplicationLogger, a plain logger and the root logger, then reads
 * the queue back twice: first it drains what is already there, then it waits for the minute
 * summary. It ends by shutting log4net down and listing event log entries written since the start.
 * The order matters: the event log location is set before configure, configure runs before any
 * record, and Shutdown comes before the XML file's path is offered for reading.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Cobalt.Infrastructure.Logging;
using Cobalt.Infrastructure.Logging.Jms;
using log4net;
using MelvaBex.Bcl.Core.Diagnostics;

namespace Examples
{
    /// <summary>
    /// Logging (001/004): LoggingInitializer starts log4net from log4net.config (App.config names it);
    /// ApplicationLogger's records go as JSON to a queue (JMSQueueAppender) and as XML to a file;
    /// VerticalComponent records are summed up once a minute. The queue is then read back.
    /// </summary>
    public static class LoggingExample
    {
        public static void Run(string[] args)
        {
            // Mono keeps the event log (where the library reports its own state) in files under this folder.
            if (Environment.GetEnvironmentVariable("MONO_EVENTLOG_TYPE") == null)
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "eventlog"));

            // A false result leaves log4net unconfigured, so nothing below would be written. The
            // library records its reason in the event log set up above.
            if (!LoggingInitializer.configure())
                throw new InvalidOperationException("log4net was not configured: see the event log");

            // The time is set one second back because event log times keep only whole seconds. If
            // the run started at 10:00:00.600, an entry stamped 10:00:00 would otherwise fall
            // before it.
            DateTime started = DateTime.Now.AddSeconds(-1);
            MethodBase caller = MethodBase.GetCurrentMethod();
            RequestValues.setSessionID("example-session");
            ApplicationLogger.LogInfo(caller, "Example.Started", "the logging example started", new Dictionary<string, object> { { "user", "ana" } });
            ApplicationLogger.LogWarning(caller, "Example.Slow", "the example is slower than expected");
            try
            {
                int.Parse("twelve");
            }
            catch (FormatException e)
            {
                ApplicationLogger.LogError("could not read the amount", caller, exception: e);
            }
            LogManager.GetLogger("App").Info("a plain text message: kept off the queue by the ClassFilter");

            ILog root = LogManager.GetLogger("root");
            foreach (int elapsed in new[] { 12, 30, 18 })
            {
                LogRecord component = new LogRecord("TRMRTransaction");
                component.put("eventType", "VerticalComponent");
                component.put("componentName", "example.parser");
                component.put("elapsedTime", elapsed);
                root.Info(component);
            }

            Console.WriteLine("Records on queue logQueue:");
            JMSQueueConsumer consumer = JMSManager.getQueueConsumer("example", "logQueue");
            string message;
            // Stops at the first receive that returns null, so only records already queued are
            // printed.
            while ((message = consumer.receiveMessage(1000)) != null)
                Console.Write(message);

            Console.WriteLine("Waiting for the summarizer's record at the next full minute...");
            // The 65000 wait outlasts a minute, so the summary due at the next full minute can
            // still arrive. The loop ends on that record or on an empty wait, and the record
            // itself is printed after the loop.
            while ((message = consumer.receiveMessage(65000)) != null && !message.Contains("VerticalComponentSummary"))
                Console.Write(message);
            Console.Write(message ?? "no summary arrived\n");

            // Shutdown flushes and closes the appenders, so the XML file is complete when its path
            // is printed.
            LogManager.Shutdown();
            Console.WriteLine("XML records: " + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs", "examples_1_0_xml.log"));
            Console.WriteLine("Event log:");
            foreach (EventLogEntry entry in new EventLog("Application").Entries)
                if (entry.TimeWritten >= started)
                    Console.WriteLine("  " + entry.TimeWritten.ToString("HH:mm:ss") + " " + entry.EntryType + " " + entry.Message);
        }
    }
}
