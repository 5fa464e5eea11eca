/*
 * Internal contact record holding name parts, a company name, and lists of addresses, e-mails and
 * phones. It also carries an expanded image, an entity type reference, display and trade names,
 * identity documents, a preferred locale and a country. CompanyV1Dto nests it as the company
 * details.
 */
using System.Collections.Generic;

namespace MelvaBex.SambaClientInterface.Dtos
{
    internal class ContactV1Dto : BaseDto
    {
        #region Contact Information

        public string Prefix { get; set; }
        public string FirstName { get; set; }
        public string AdditionalName { get; set; }
        public string LastName { get; set; }
        public string Suffix { get; set; }
        public string CompanyName { get; set; }

        public IList<ContactAddressV1Dto> Addresses { get; set; }
        public IList<ContactEmailV1Dto> Emails { get; set; }
        public IList<ContactPhoneV1Dto> Phones { get; set; }
        public ContactImageV1Dto ContactImageExpanded { get; set; }

        public NamedReferenceDto EntityType { get; set; }

        public string DisplayAs { get; set; }

        public string DoingBusinessAs { get; set; }
        /// <summary>
        /// A single identity document sits beside the expanded list of identities, and nothing here
        /// links the two.
        /// </summary>
        public NationalIdentityV1Dto Document { get; set; }
        public IList<NationalIdentityV1Dto> NationalIdentitiesExpanded { get; set; }
        public string PreferredLocale { get; set; }
        public string Country { get; set; }
        #endregion
    }
}
