/*
 * Base for validation details: each stores a field name, the text that
 * TextAttribute.GetTextFromAttribute returns for a ValidationExceptionCode, and any extra values
 * as a read-only list; subclasses supply the code and data.
 */
using MelvaBex.OnvioClientInterface.Attributes;
using MelvaBex.OnvioClientInterface.Enumerations;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace MelvaBex.OnvioClientInterface.Exceptions.ValidationExceptionDetails {
    [SuppressMessage("ReSharper", "VirtualMemberNeverOverridden.Global", Justification = "Advanced implementation.")]
    [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Local", Justification = "to be used in the response wrapper.")]
    [SuppressMessage("ReSharper", "DoNotCallOverridableMethodsInConstructor")]
    public abstract class ValidationExceptionDetail {

        protected ValidationExceptionDetail(string field, ValidationExceptionCode exceptionCode, params object[] exceptionData) {
            // A null field throws; an empty string is accepted.
            if (field == null) {
                throw new System.ArgumentNullException("field");
            }

            Field = field;
            // The code is stored as text, not as the enum value.
            ExceptionCode = TextAttribute.GetTextFromAttribute(exceptionCode);
            // With no extra values, params supplies an empty array, so ExceptionData is empty
            // rather than null; ToList copies the array before it is wrapped.
            ExceptionData = new ReadOnlyCollection<object>(exceptionData.ToList());
        }

        public string Field { get; protected set; }
        public string ExceptionCode { get; protected set; }
        public ReadOnlyCollection<object> ExceptionData { get; private set; }
    }
}
