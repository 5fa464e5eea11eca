/*
 * Holds one phone number of a contact with its extension and its type as an id-and-name reference;
 * IsPrimary is nullable and may stay unset.
 */
using MelvaBex.CoreServices.Web.Models.Common;

namespace MelvaBex.CoreServices.Web.Models
{
    public class ContactPhoneV1Dto
    {
        public string ApiVersion { get; set; }
        public string Lang { get; set; }
        public string Created { get; set; }
        public string Updated { get; set; }
        public string PhoneNumber { get; set; }
        public string Extension { get; set; }
        public NamedReferenceDto PhoneType { get; set; }
        public bool? IsPrimary { get; set; }
    }
}
