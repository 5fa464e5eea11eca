using MelvaBex.OnvioClientInterface.Enumerations;
using System.Diagnostics.CodeAnalysis;

namespace MelvaBex.OnvioClientInterface.Exceptions.ValidationExceptionDetails {
    /// <summary>
    /// Class to throw when an entity have an invalid value.
    /// </summary>
    [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Local", Justification = "to be used in the response wrapper.")]
    public class InvalidValueDetail : ValidationExceptionDetail {
        /// <summary>
        /// The offending value becomes the single entry of ExceptionData, so a null value gives one
        /// null entry, not an empty collection.
        /// </summary>
        public InvalidValueDetail(string field, object value) : base(field, ValidationExceptionCode.InvalidValue, value) {
        }
    }
}
