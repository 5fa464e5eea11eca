/*
 * Holds one postal address of a contact: up to four free-text lines plus city, zip, county and
 * country as strings, with the state or province kept as a NamedReference rather than as text.
 */
using CymeDex.SOLRIFEN.DTOs;

namespace CymeDex.DMS.DTOs
{
    public class ContactAddress
    {
        public string AddressLine1 { get; set; }

        public string AddressLine2 { get; set; }

        public string AddressLine3 { get; set; }

        public string AddressLine4 { get; set; }

        public string City { get; set; }

        public NamedReference StateProvince { get; set; }

        public string Zip { get; set; }

        public string Country { get; set; }

        public string County { get; set; }
    }
}
