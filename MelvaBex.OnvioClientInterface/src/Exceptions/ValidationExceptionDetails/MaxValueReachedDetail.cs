using MelvaBex.OnvioClientInterface.Enumerations;
using System.Diagnostics.CodeAnalysis;

namespace MelvaBex.OnvioClientInterface.Exceptions.ValidationExceptionDetails {
    /// <summary>
    /// Class to throw when an entity have a max value reached.
    /// </summary>
    [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Local", Justification = "to be used in the response wrapper.")]
    public class MaxValueReachedDetail : ValidationExceptionDetail {
        /// <summary>
        /// The limit becomes the only entry of ExceptionData, letting the response show which
        /// maximum was exceeded.
        /// </summary>
        public MaxValueReachedDetail(string field, object maxValue) : base(field, ValidationExceptionCode.MaxValueReached, maxValue) {
        }
    }
}
