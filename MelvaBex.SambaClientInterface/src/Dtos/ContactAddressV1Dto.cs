/*
 * Postal address of a contact: up to three lines, city, state or province as a named reference,
 * zip, country and county.
 */
using System.ComponentModel.DataAnnotations;

namespace MelvaBex.SambaClientInterface.Dtos
{
    public class ContactAddressV1Dto : BaseDto
    {
        public virtual string AddressLine1 { get; set; }
        public virtual string AddressLine2 { get; set; }
        public virtual string AddressLine3 { get; set; }
        public virtual string City { get; set; }
        public virtual NamedReferenceDto StateProvince { get; set; }
        public virtual string Zip { get; set; }
        /// <summary>
        /// Country is the only address field marked required, so annotation-based validation fails
        /// for an address without it.
        /// </summary>
        [Required]
        public virtual string Country { get; set; }
        public virtual string County { get; set; }
    }
}
