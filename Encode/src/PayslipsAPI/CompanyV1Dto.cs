/*
 * Company contact data nested one level deep: CompanyV1Dto carries only CompanyDetails, and the
 * details hold the name plus lists of child records.
 */
using System.Collections.Generic;

namespace Encode.PayslipsAPI
{
    /// <summary>
    /// A company's contact details: name, national identities, addresses, phones and e-mails.
    /// </summary>
    public class CompanyV1Dto
    {
        public CompanyDetailsV1Dto CompanyDetails { get; set; }
    }

    public class CompanyDetailsV1Dto
    {
        public string CompanyName { get; set; }
        /// <summary>
        /// None of these lists is initialized here, so each one stays null unless a deserializer or
        /// caller sets it.
        /// </summary>
        public List<NationalIdentityV1Dto> NationalIdentitiesExpanded { get; set; }
        public List<AddressV1Dto> Addresses { get; set; }
        public List<PhoneV1Dto> Phones { get; set; }
        public List<EmailV1Dto> Emails { get; set; }
    }

    /// <summary>
    /// An identity carries only its kind, reduced to an Id text, and the Masked text.
    /// </summary>
    public class NationalIdentityV1Dto
    {
        public KindV1Dto Kind { get; set; }
        public string Masked { get; set; }
    }

    public class KindV1Dto
    {
        public string Id { get; set; }
    }

    /// <summary>
    /// An address has three free lines and a Zip; it has no separate city or province fields.
    /// </summary>
    public class AddressV1Dto
    {
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string AddressLine3 { get; set; }
        public string Zip { get; set; }
    }

    public class PhoneV1Dto
    {
        public string PhoneNumber { get; set; }
    }

    public class EmailV1Dto
    {
        public string Email { get; set; }
    }
}
