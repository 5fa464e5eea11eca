/*
 * Models an employee search answer as nested types: the employee with id, codes, name and
 * language, and its primary contact with name parts, birth date and lists of national identities,
 * e-mails and addresses, each item kept to one or two fields.
 */
using System;
using System.Collections.Generic;

namespace RecibosLink.HelperClasses
{
    /// <summary>An employee as the core employees search answers it, with the primary contact expanded.</summary>
    public class EmployeeDto
    {
        public string Id { get; set; }
        public string CompanyId { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Lang { get; set; }
        public PrimaryContactDto PrimaryContactExpanded { get; set; }
    }

    public class PrimaryContactDto
    {
        public string FamilyName { get; set; }
        public string GivenName { get; set; }
        /// <summary>
        /// A non-nullable DateTime, so an unset birth date reads as DateTime.MinValue.
        /// </summary>
        public DateTime DateOfBirth { get; set; }
        public List<NationalIdentityDto> NationalIdentitiesExpanded { get; set; }
        public List<EmailAddressDto> EmailAddresses { get; set; }
        public List<AddressDto> Addresses { get; set; }
    }

    public class NationalIdentityDto
    {
        public KindDto Kind { get; set; }
        public string Masked { get; set; }
    }

    public class KindDto
    {
        public string Id { get; set; }
    }

    public class EmailAddressDto
    {
        public string EmailAddress { get; set; }
    }

    public class AddressDto
    {
        public string AddressLine1 { get; set; }
    }
}
