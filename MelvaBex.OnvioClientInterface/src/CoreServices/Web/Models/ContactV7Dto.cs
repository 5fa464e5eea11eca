/*
 * Models a contact as one flat record: name parts, company and job data, codes, dates and locale
 * as strings, three id-and-name references, three flags, and five arrays of sub-records for social
 * media, addresses, e-mails, phones and categories. Dates and timestamps stay strings, so no
 * parsing or format check happens in this type.
 */
using MelvaBex.CoreServices.Web.Models.Common;

namespace MelvaBex.CoreServices.Web.Models
{
    /// <summary>
    /// A contact of the core service (v7). Sent and read under the property names.
    /// </summary>
    public class ContactV7Dto
    {
        public string Id { get; set; }
        public string ApiVersion { get; set; }
        public string Lang { get; set; }
        public string Created { get; set; }
        public string Updated { get; set; }
        public string CompanyId { get; set; }
        public string Prefix { get; set; }
        public string GivenName { get; set; }
        public string AdditionalName { get; set; }
        public string FamilyName { get; set; }
        public string Suffix { get; set; }
        public string FullName { get; set; }
        public string JobTitle { get; set; }
        public string CompanyName { get; set; }
        public string Nickname { get; set; }
        public string DoingBusinessAs { get; set; }
        public string DisplayAs { get; set; }
        public string UserId { get; set; }
        public string UserIdRequestDateTime { get; set; }
        public string UserIdReceiveDateTime { get; set; }
        public string EmployeeCode { get; set; }
        public string OfficeCode { get; set; }
        /// <summary>
        /// Both dates are plain strings, so their format is whatever the caller writes or the
        /// service sends.
        /// </summary>
        public string DateOfBirth { get; set; }
        public string DateOfDeath { get; set; }
        public string ClientCode { get; set; }
        public string PreferredLocale { get; set; }
        public NamedReferenceDto DisplayAsFormat { get; set; }
        public NamedReferenceDto EntityType { get; set; }
        public NamedReferenceDto Country { get; set; }
        /// <summary>
        /// Only IsClientCenterEnabled is nullable; the other two flags read false when absent.
        /// </summary>
        public bool? IsClientCenterEnabled { get; set; }
        public bool IsStaffCenterEnabled { get; set; }
        public bool IsConfidential { get; set; }
        /// <summary>
        /// The arrays stay null until set; this type creates none of them.
        /// </summary>
        public ContactSocialMediumV1Dto[] SocialMedia { get; set; }
        public ContactAddressV3Dto[] Addresses { get; set; }
        public ContactEmailV2Dto[] EmailAddresses { get; set; }
        public ContactPhoneV1Dto[] PhoneNumbers { get; set; }
        public ContactContactCategoryV1Dto[] Categories { get; set; }
    }
}
