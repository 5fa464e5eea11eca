using System;
using System.Net;

namespace MelvaBex.Bcl.Core.Exceptions
{
    /// <summary>
    /// A failed web call, with the request and response details written to error logs.
    /// </summary>
    public class MelvaBexWebException : MelvaBexBaseException
    {
        public MelvaBexWebException(string message, HttpStatusCode httpStatusCode, WebExceptionAdditionalData additionalData, Exception innerException = null)
            : base(message, innerException)
        {
            HttpStatusCode = httpStatusCode;
            AdditionalData = additionalData;
        }

        public WebExceptionAdditionalData AdditionalData { get; private set; }

        public HttpStatusCode HttpStatusCode { get; private set; }
    }
}
