using System;

namespace Cobalt.Infrastructure.Logging.Jms.QueueMiddleware
{

    /// <summary>
    /// Thrown when a queue manager connection, queue or write fails.
    /// </summary>
    public class MiddlewareException : Exception
    {
        public MiddlewareException(string explaination, Exception cause) : base(explaination, cause) { }

        public MiddlewareException(string explaination) : base(explaination) { }
    }
}
