/*
 * A log4net appender that passes each LogRecord whose eventType is "VerticalComponent" to a
 * TrmrComponentSummarizer and ignores every other event. The summarizer and its background thread
 * are created on the first matching event, not at configuration. OnClose stops and interrupts that
 * thread. The AutomaticChaining setting is published through process-wide AppDomain data.
 */
using System;
using System.Configuration;
using System.Threading;
using log4net.Appender;
using log4net.Core;

namespace Cobalt.Infrastructure.Logging.Trmr
{
    public class TrmrComponentSummarizerAppender: AppenderSkeleton
    {
        private Boolean initialized = false;
        private Thread summaryThread;
        private TrmrComponentSummarizer summarizer;

        public void activateOptions() { }

        protected override void OnClose()
        {
            if (summarizer != null)
                summarizer.Stop = true;
            // Interrupt wakes the loop from a long Sleep. The resulting exception is caught there,
            // and the loop then sees Stop and exits.
            if (summaryThread != null)
                summaryThread.Interrupt();

            // Resetting this flag makes a later matching event start a new summarizer and thread.
            initialized = false;
            // Removes the chaining setting this appender may have written into the process-wide
            // AppDomain data.
            AppDomain.CurrentDomain.SetData("TRMRComponentsAutomaticChaining", null);
        }

        protected override void Append(LoggingEvent loggingEvent)
        {
            Object messageObj = loggingEvent.MessageObject;
            if (messageObj != null && messageObj is LogRecord)
            {
                LogRecord lr = (LogRecord)messageObj;
                String eventType = lr.getValue("eventType");
                if (eventType != null && eventType.Equals("VerticalComponent"))
                {
                    if (!this.initialized)
                    {
                        this.initialize();
                    }
                    summarizer.addStatistic(lr);
                }
            }
        }

        private void initialize()
        {
            summarizer = new TrmrComponentSummarizer();
            summaryThread = new Thread(summarizer.Summarize);
            // As a background thread it does not keep the process alive on shutdown.
            summaryThread.IsBackground = true;
            summaryThread.Name = "TRMRComponentSummarizer";
            summaryThread.Start();
            initialized = true;
        }

        public bool requiresLayout() { return false; }

        /// <summary>
        /// Writes into the process-wide AppDomain data (app settings are read-only at run time) so
        /// other code can read it through AppDomain.CurrentDomain.GetData.
        /// </summary>
        public bool AutomaticChaining
        {
            set
            {
                if (value) {
                    AppDomain.CurrentDomain.SetData("TRMRComponentsAutomaticChaining", "true");
                }
                else {
                AppDomain.CurrentDomain.SetData("TRMRComponentsAutomaticChaining", "false");
                }
            }
        }

    }
}
