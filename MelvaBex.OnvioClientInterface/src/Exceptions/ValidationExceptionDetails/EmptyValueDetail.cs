using MelvaBex.OnvioClientInterface.Enumerations;
using System.Diagnostics.CodeAnalysis;

namespace MelvaBex.OnvioClientInterface.Exceptions.ValidationExceptionDetails {
    /// <summary>
    /// Class to throw when an entity have an empty value.
    /// </summary>
    [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Local", Justification = "to be used in the response wrapper.")]
    public class EmptyValueDetail : ValidationExceptionDetail {
        /// <summary>
        /// No extra data is attached; ExceptionData stays empty and the field name alone identifies
        /// the missing value.
        /// </summary>
        public EmptyValueDetail(string field) : base(field, ValidationExceptionCode.EmptyValue) {
        }
    }
}
