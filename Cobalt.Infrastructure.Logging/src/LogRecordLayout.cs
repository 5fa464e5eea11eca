using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using log4net.Core;
using log4net.Layout;

namespace Cobalt.Infrastructure.Logging
{
    /// <summary>
    /// The base class for LogRecord layouts. Subclasses indicate the format in
    /// which the formatted string for the LogRecord must be produced. 
    /// </summary>
    public abstract class LogRecordLayout : LayoutSkeleton
    {
        public LogRecordLayout()
        {
            // Each formatted record ends with a newline unless the configuration turns AddNewLine
            // off.
            AddNewLine = true;
        }

        /// <summary>
        /// The format in which the output is to be produced. 
        /// </summary>
        protected abstract LogRecord.OUTPUT_TYPE OutputType { get; }

        /// <summary>
        /// Only events whose message is a LogRecord produce output; every other event writes
        /// nothing.
        /// </summary>
        public override void Format(TextWriter tw, LoggingEvent le)
        {
            object obj = le.MessageObject;
            if (obj != null && obj is LogRecord)
            {
                LogRecord rec = (LogRecord)obj;
                try
                {
                    if (AddNewLine)
                        tw.WriteLine(rec.getString(this.OutputType, AddRequestValues, AddLocalValues, AddDebugValues, le.Level.ToString()));
                    else
                        tw.Write(rec.getString(this.OutputType, AddRequestValues, AddLocalValues, AddDebugValues, le.Level.ToString()));
                }
                catch (Exception e)
                {
                    // A formatting failure is written into the log output instead of being thrown
                    // back to log4net.
                    tw.WriteLine("Log record could not be formatted due to exception " + e.ToString());
                }
            }
        }

        public bool IgnoresThrowable()
        {
            return false;
        }

        public override void ActivateOptions()
        {            
        }

        public bool AddLocalValues { get; set; }

        public bool AddRequestValues { get; set; }

        public bool AddNewLine { get; set; }

        public bool AddDebugValues { get; set; }
    }
}
