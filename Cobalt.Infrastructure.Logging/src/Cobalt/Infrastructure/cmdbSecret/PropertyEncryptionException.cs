/*
 * Exception for property encryption failures that carries a message and an optional cause. Its
 * StackTrace reports its own trace under a header line, followed by the cause's trace when there
 * is one.
 */
using System;
using System.Text;

namespace Cobalt.Infrastructure.cmdbSecret
{

    public class PropertyEncryptionException : Exception
    {
        public PropertyEncryptionException(String details) : base(details)
        {
            // nothing
        }

        public PropertyEncryptionException(String details, Exception cause) : base(details, cause)
        {
            // nothing
        }

        public override string StackTrace
        {
            get
            {
                StringBuilder stackTrace = new StringBuilder();
                stackTrace.AppendLine("HighLevelException:");
                stackTrace.Append(base.StackTrace);
                if (InnerException != null)
                {
                    stackTrace.AppendLine("Caused by:");
                    // If the cause is also this type, its overridden StackTrace runs as well, so
                    // nested causes chain into one text.
                    stackTrace.Append(InnerException.StackTrace);
                }
                return stackTrace.ToString();
            }
        }
    }

}
