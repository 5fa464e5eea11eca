/*
 * Carries one contact record as plain settable properties. These are separate name parts, a
 * company name, lists of addresses, emails and phones, an entity type and display names, and two
 * expanded parts holding national identities and a ContactData record. No logic or validation runs
 * here, and any property may be left null.
 */
using System.Collections.Generic;
using CymeDex.SOLRIFEN.DTOs;

namespace CymeDex.DMS.DTOs
{
    public class Contact
    {
        public string Prefix { get; set; }

        public string FirstName { get; set; }

        public string AdditionalName { get; set; }

        public string LastName { get; set; }

        public string Suffix { get; set; }

        public string CompanyName { get; set; }

        public IList<ContactAddress> Addresses { get; set; }

        public IList<ContactEmail> Emails { get; set; }

        public IList<ContactPhone> Phones { get; set; }

        public NamedReference EntityType { get; set; }

        public string DisplayAs { get; set; }

        public string DoingBusinessAs { get; set; }

        public IList<NationalIdentity> NationalIdentitiesExpanded { get; set; }

        public ContactData ContactDataExpanded { get; set; }
    }
}
