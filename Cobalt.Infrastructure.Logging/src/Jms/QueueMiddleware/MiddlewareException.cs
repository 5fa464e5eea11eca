using System;

namespace Cobalt.Infrastructure.Logging.Jms.QueueMiddleware
{

    /// <summary>
    /// Thrown when a queue manager connection, queue or write fails.
    /// </summary>
    public class MiddlewareException : Exception
    {
        public MiddlewareException(string explanation, Exception cause) : base(explanation, cause) { }

        public MiddlewareException(string explanation) : base(explanation) { }
    }
}
