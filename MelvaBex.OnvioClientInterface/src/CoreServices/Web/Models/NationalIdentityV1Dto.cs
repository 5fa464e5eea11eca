/*
 * Holds one national identity of a contact: the identity value as a string, the contact and
 * company it belongs to by id, and its kind as an id-and-name reference. HasCountryOfRegistration
 * is a flag separate from the CountryOfRegistration string, so the two are set independently.
 */
using MelvaBex.CoreServices.Web.Models.Common;

namespace MelvaBex.CoreServices.Web.Models
{
    /// <summary>
    /// A national identity of a contact, one per kind (AR-CUIT, AR-DNI ...).
    /// </summary>
    public class NationalIdentityV1Dto
    {
        public string Id { get; set; }
        public string ApiVersion { get; set; }
        public string Lang { get; set; }
        public string Created { get; set; }
        public string Updated { get; set; }
        public string CompanyId { get; set; }
        public string ContactId { get; set; }
        public string Identity { get; set; }
        public NamedReferenceDto Kind { get; set; }
        public bool HasCountryOfRegistration { get; set; }
        public string CountryOfRegistration { get; set; }
    }
}
