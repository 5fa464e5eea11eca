/*
 * Declares an internal exception type that carries a message and, optionally, a wrapped inner
 * exception.
 */
using System;

namespace Cobalt.Infrastructure.Logging.Jms.QueueMiddleware
{
    class ResponseTimeoutException : Exception
    {
        /// <summary>
        /// The cause becomes InnerException, so the underlying failure's details stay available.
        /// </summary>
        public ResponseTimeoutException(string explanation, Exception cause) : base(explanation, cause) { }

        public ResponseTimeoutException(string explanation) : base(explanation) { }
    }
}
