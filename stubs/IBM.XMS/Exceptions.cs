// Stand-in for the exceptions of the IBM XMS client (IBM.XMS) and the IBM MQ client (IBM.WMQ),
// written here because no package registry serves them.
using System;

namespace IBM.XMS
{
    public class XMSException : Exception
    {
        public XMSException(string message, string errorCode) : this(message, errorCode, null)
        {
        }

        public XMSException(string message, string errorCode, Exception linkedException) : base(message)
        {
            ErrorCode = errorCode;
            LinkedException = linkedException;
        }

        public string ErrorCode { get; private set; }

        /// <summary>The queue manager's own failure, when there is one.</summary>
        public Exception LinkedException { get; private set; }
    }
}

namespace IBM.WMQ
{
    public class MQException : Exception
    {
        public MQException(int reasonCode) : base("MQ reason code " + reasonCode)
        {
            ReasonCode = reasonCode;
        }

        public int ReasonCode { get; private set; }
    }
}
