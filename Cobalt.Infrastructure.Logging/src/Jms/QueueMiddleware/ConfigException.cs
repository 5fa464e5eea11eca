/*
 * Internal exception for configuration errors that carries an explanation and, through its
 * two-argument constructor, the underlying cause.
 */
using System;

namespace Cobalt.Infrastructure.Logging.Jms.QueueMiddleware
{

    class ConfigException : Exception
    {
        public ConfigException(String explanation, Exception cause) : base(explanation, cause)
        { //nothing
        }

        public ConfigException(String explanation) : base(explanation)
        { //nothing
        }
    }
}
