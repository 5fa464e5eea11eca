/*
 * Holds one contact address: four free address lines, city and postal code, with state, address
 * type and country as id-and-name references. Of the flags, only IsPrimary is nullable and can
 * stay unset; the others are plain bools that read false when not given.
 */
using MelvaBex.CoreServices.Web.Models.Common;

namespace MelvaBex.CoreServices.Web.Models
{
    public class ContactAddressV3Dto
    {
        public string Id { get; set; }
        public string ApiVersion { get; set; }
        public string Lang { get; set; }
        /// <summary>
        /// Timestamps are kept as raw strings and are not parsed here.
        /// </summary>
        public string Created { get; set; }
        public string Updated { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string AddressLine3 { get; set; }
        public string AddressLine4 { get; set; }
        public string City { get; set; }
        public string PostalCode { get; set; }
        public NamedReferenceDto StateProvince { get; set; }
        public NamedReferenceDto AddressType { get; set; }
        public NamedReferenceDto Country { get; set; }
        public bool? IsPrimary { get; set; }
        public bool IsTax { get; set; }
        public bool IsRegistered { get; set; }
        public bool IsTrading { get; set; }
        public bool IsMailing { get; set; }
        public bool IsPayroll { get; set; }
        public bool IsPrincipal { get; set; }
    }
}
