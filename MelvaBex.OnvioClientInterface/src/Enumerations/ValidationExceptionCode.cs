/*
 * Lists kinds of validation failure, each tagged through a Text attribute with a key of the form
 * Validation.<Name>. The name part of the key repeats the member name, for example
 * Validation.MaxValueReached for MaxValueReached, so a new member should follow the same form.
 */
using MelvaBex.OnvioClientInterface.Attributes;

namespace MelvaBex.OnvioClientInterface.Enumerations {
    public enum ValidationExceptionCode {
        [Text("Validation.EmptyValue")]
        EmptyValue,
        [Text("Validation.DuplicatedValue")]
        DuplicatedValue,
        [Text("Validation.NegativeValue")]
        NegativeValue,
        [Text("Validation.MaxValueReached")]
        MaxValueReached,
        [Text("Validation.InvalidValue")]
        InvalidValue,
        [Text("Validation.InvalidStringLength")]
        InvalidStringLength,
        [Text("Validation.EntityNotRelated")]
        EntityNotRelated,
        [Text("Validation.ServiceNotReady")]
        ServiceNotReady
    }
}
