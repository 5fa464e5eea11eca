using System;

namespace Cobalt.Infrastructure.Logging.Jms.QueueMiddleware
{

    /// <summary>
    /// No access modifier, so this type is internal to its assembly.
    /// </summary>
    class ConfigException : Exception
    {
        public ConfigException(String explaination, Exception cause) : base(explaination, cause)
        { //nothing
        }

        public ConfigException(String explaination) : base(explaination)
        { //nothing
        }
    }
}
