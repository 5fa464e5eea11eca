using MelvaBex.OnvioClientInterface.Enumerations;
using System.Diagnostics.CodeAnalysis;

namespace MelvaBex.OnvioClientInterface.Exceptions.ValidationExceptionDetails {
    /// <summary>
    /// Class to throw when an entity have duplicated value for an unique field.
    /// </summary>
    [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Local", Justification = "to be used in the response wrapper.")]
    public class DuplicatedValueDetail : ValidationExceptionDetail {
        /// <summary>
        /// Reports only the field whose unique value is repeated; the repeated value itself is not
        /// included in ExceptionData.
        /// </summary>
        public DuplicatedValueDetail(string field) : base(field, ValidationExceptionCode.DuplicatedValue) {
        }
    }
}
