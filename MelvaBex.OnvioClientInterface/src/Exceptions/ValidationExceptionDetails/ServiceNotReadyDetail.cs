/*
 * Validation detail that passes the ServiceNotReady code for a field and no extra data, so its
 * ExceptionData is always empty.
 */
using System.Diagnostics.CodeAnalysis;
using MelvaBex.OnvioClientInterface.Attributes;
using MelvaBex.OnvioClientInterface.Enumerations;

namespace MelvaBex.OnvioClientInterface.Exceptions.ValidationExceptionDetails {
    /// <summary>
    /// Class to throw when a service is not ready.
    /// </summary>
    [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Local", Justification = "to be used in the response wrapper.")]
    public class ServiceNotReadyDetail : ValidationExceptionDetail {
        public ServiceNotReadyDetail(string field) : base(field, ValidationExceptionCode.ServiceNotReady) {
        }
    }
}
