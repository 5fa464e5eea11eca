/*
 * Holds one e-mail address of a contact with its type as an id-and-name reference; IsPrimary is
 * nullable, so it may stay unset.
 */
using MelvaBex.CoreServices.Web.Models.Common;

namespace MelvaBex.CoreServices.Web.Models
{
    public class ContactEmailV2Dto
    {
        public string ApiVersion { get; set; }
        public string Lang { get; set; }
        public string Created { get; set; }
        public string Updated { get; set; }
        public string EmailAddress { get; set; }
        public NamedReferenceDto EmailType { get; set; }
        public bool? IsPrimary { get; set; }
    }
}
