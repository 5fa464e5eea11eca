/*
 * Carries request and response details of a failed web call. ApplicationLogger reads the URI,
 * method, headers and bodies when logging, truncating bodies and masking sensitive headers.
 */
using System.Collections.Generic;

namespace MelvaBex.Bcl.Core.Exceptions
{
    public class WebExceptionAdditionalData
    {
        public string RequestUri { get; set; }

        public string RequestMethod { get; set; }

        public string RequestBody { get; set; }

        public string ResponseBody { get; set; }

        public string ExceptionMessage { get; set; }

        public string ExceptionType { get; set; }

        public string StackTrace { get; set; }

        public IDictionary<string, string> RequestHeaders { get; set; }

        public IDictionary<string, string> ResponseHeaders { get; set; }
    }
}
