/*
 * Exception that gathers a list of ValidationExceptionDetail entries, each naming a field and a
 * code, and exposes them read-only; its message is empty, so callers read the details instead.
 */
using MelvaBex.OnvioClientInterface.Exceptions.ValidationExceptionDetails;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
namespace MelvaBex.OnvioClientInterface.Exceptions {
    [Serializable]
    [SuppressMessage("Microsoft.Usage", "CA2240:ImplementISerializableCorrectly", Justification = "not necesary for this project")]
    [SuppressMessage("Microsoft.Design", "CA1032:ImplementStandardExceptionConstructors", Justification = "not necesary for this project")]
    public class ValidationException : Exception {
        public ValidationException(IList<ValidationExceptionDetail> exceptions) : base(string.Empty) {
            // A null list throws; an empty list is accepted.
            if (exceptions == null) {
                throw new System.ArgumentNullException("exceptions");
            }

            // ReadOnlyCollection wraps the caller's list without copying it, so later changes to
            // that list still show through.
            Exceptions = new ReadOnlyCollection<ValidationExceptionDetail>(exceptions);
        }

        public ReadOnlyCollection<ValidationExceptionDetail> Exceptions { get; private set; }
    }
}
