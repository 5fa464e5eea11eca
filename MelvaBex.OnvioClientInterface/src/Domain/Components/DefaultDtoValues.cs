/*
 * Fills one DTO at a time with default values and overwrites its fields in place. The values are a
 * fixed API version string for each DTO kind, a language and reference ids read from the injected
 * settings provider, and the lowest DateTime literal for Created and Updated. Each method throws
 * ArgumentNullException on a null DTO. Because fields are overwritten, any value a caller sets
 * before the call is lost, so callers must set their own data afterwards. SetDefaultContactValues
 * is virtual, so a subclass can change the contact defaults.
 */
using System;
using MelvaBex.CoreServices.Web.Models;
using MelvaBex.CoreServices.Web.Models.Common;
using MelvaBex.OnvioClientInterface.Domain.Components.Interfaces;
using MelvaBex.OnvioClientInterface.Interfaces;

namespace MelvaBex.OnvioClientInterface.Domain.Components
{
    public class DefaultDtoValues : IDefaultDtoValues
	{
		#region Constructiors
		public DefaultDtoValues(ISettingsProvider settingsProvider)
		{
			if(settingsProvider == null)
				throw new ArgumentNullException("settingsProvider");

			SettingsProvider = settingsProvider;
		}
		#endregion
		/// <summary>
		/// Every method reads this provider at the moment it is called, not once at construction.
		/// </summary>
		private ISettingsProvider SettingsProvider { get; set; }

		#region Public Methods
        public void SetDefaultContactRelationshipValues(ContactRelationshipV4Dto contactRelationshipV4Dto)
        {
            if (contactRelationshipV4Dto == null)
            {
                throw new ArgumentNullException("contactRelationshipV4Dto");
            }

            // Each DTO kind gets its own fixed version string: 3 here and for client and address,
            // 1 for national identity and phone, 2 for email, 6 for contact.
            contactRelationshipV4Dto.ApiVersion = "3";
            contactRelationshipV4Dto.Lang = SettingsProvider.Language;
            // Created and Updated always get DateTime.MinValue written in round-trip ISO 8601 UTC
            // form, and every method uses the same literal.
            contactRelationshipV4Dto.Created = "0001-01-01T00:00:00.0000000Z";
            contactRelationshipV4Dto.Updated = "0001-01-01T00:00:00.0000000Z";
        }

        public void SetDefaultClientValues(ClientV3Dto clientV3Dto)
        {
            if (clientV3Dto == null)
            {
                throw new ArgumentNullException("clientV3Dto");
            }

            clientV3Dto.ApiVersion = "3";
            // Id is set to null, so any id already on the DTO is dropped.
            clientV3Dto.Id = null;
            // A new reference replaces any existing name format, and only its Id is filled, from
            // settings.
            clientV3Dto.NameFormat = new NamedReferenceDto() { Id = SettingsProvider.ClientNameFormat };
            clientV3Dto.Lang = SettingsProvider.Language;
            clientV3Dto.Created = "0001-01-01T00:00:00.0000000Z";
            clientV3Dto.Updated = "0001-01-01T00:00:00.0000000Z";
        }

        public void SetDefaultContactNationalIdentityValues(NationalIdentityV1Dto nationalIdentityV1Dto)
        {
            if (nationalIdentityV1Dto == null)
            {
                throw new ArgumentNullException("nationalIdentityV1Dto");
            }
            nationalIdentityV1Dto.ApiVersion = "1";
            nationalIdentityV1Dto.Lang = SettingsProvider.Language;
            nationalIdentityV1Dto.Created = "0001-01-01T00:00:00.0000000Z";
            nationalIdentityV1Dto.Updated = "0001-01-01T00:00:00.0000000Z";
            // The flag and the country are reset together: the flag to false and the country to an
            // empty string.
            nationalIdentityV1Dto.HasCountryOfRegistration = false;
            nationalIdentityV1Dto.CountryOfRegistration = string.Empty;
        }

        public void SetDefaultContactEmailValues(ContactEmailV2Dto contactEmailV2Dto)
		{
			if(contactEmailV2Dto == null)
				throw new ArgumentNullException("contactEmailV2Dto");
            
			contactEmailV2Dto.ApiVersion = "2";
			contactEmailV2Dto.Lang = SettingsProvider.Language;
			contactEmailV2Dto.Created = "0001-01-01T00:00:00.0000000Z";
			contactEmailV2Dto.Updated = "0001-01-01T00:00:00.0000000Z";
			// The email type is the fixed HOME id and does not depend on settings.
			contactEmailV2Dto.EmailType = new NamedReferenceDto { Id = "HOME" };

		}

		public void SetDefaultContactPhoneValues(ContactPhoneV1Dto contactPhoneV1Dto)
		{
			if(contactPhoneV1Dto == null)
				throw new ArgumentNullException("contactPhoneV1Dto");
			contactPhoneV1Dto.ApiVersion = "1";
			contactPhoneV1Dto.Lang = SettingsProvider.Language;
			contactPhoneV1Dto.Created = "0001-01-01T00:00:00.0000000Z";
			contactPhoneV1Dto.Updated = "0001-01-01T00:00:00.0000000Z";

		}

		public virtual void SetDefaultContactValues(ContactV7Dto contactV7Dto)
		{
			if(contactV7Dto == null)
				throw new ArgumentNullException("contactV7Dto");

			// Collections become empty arrays rather than null, so code that reads them can
			// enumerate them without null checks.
			contactV7Dto.SocialMedia = new ContactSocialMediumV1Dto[]{};
			contactV7Dto.Addresses = new ContactAddressV3Dto[]{};
			contactV7Dto.EmailAddresses = new ContactEmailV2Dto[]{};
			contactV7Dto.PhoneNumbers = new ContactPhoneV1Dto[]{};
			contactV7Dto.Categories = new ContactContactCategoryV1Dto[]{};

			// Every text field becomes an empty string, including the birth and death dates, which
			// are strings on this DTO.
			contactV7Dto.CompanyId = string.Empty;
			contactV7Dto.Prefix = string.Empty;
			contactV7Dto.GivenName = string.Empty;
			contactV7Dto.AdditionalName = string.Empty;
			contactV7Dto.FamilyName = string.Empty;
			contactV7Dto.Suffix = string.Empty;
			contactV7Dto.FullName = string.Empty;
			contactV7Dto.JobTitle = string.Empty;
			contactV7Dto.CompanyName = string.Empty;
			contactV7Dto.Nickname = string.Empty;
			contactV7Dto.DoingBusinessAs = string.Empty;
			contactV7Dto.DisplayAs = string.Empty;
			contactV7Dto.UserId = string.Empty;
			contactV7Dto.UserIdRequestDateTime = string.Empty;
			contactV7Dto.UserIdReceiveDateTime = string.Empty;
			contactV7Dto.EmployeeCode = string.Empty;
			contactV7Dto.OfficeCode = string.Empty;
			contactV7Dto.DateOfBirth = string.Empty;
			contactV7Dto.DateOfDeath = string.Empty;

            // Defaults
            contactV7Dto.ApiVersion = "6";
			contactV7Dto.Lang = SettingsProvider.Language;
			contactV7Dto.Created = "0001-01-01T00:00:00.0000000Z";
			contactV7Dto.Updated = "0001-01-01T00:00:00.0000000Z";
            // Id and ClientCode are set to null rather than emptied, unlike the text fields above.
            contactV7Dto.Id = null;
            contactV7Dto.ClientCode = null;
            contactV7Dto.IsClientCenterEnabled = false;
			contactV7Dto.IsStaffCenterEnabled = false;
			// Display format and entity type are read from the organization settings values.
			contactV7Dto.DisplayAsFormat = new NamedReferenceDto { Id = SettingsProvider.OrganizationContactDisplayAsFormat };
			contactV7Dto.EntityType = new NamedReferenceDto { Id = SettingsProvider.OrganizationContactEntityType };
			contactV7Dto.Country = new NamedReferenceDto { Id = SettingsProvider.CountryId };
			// PreferredLocale reuses the same Language setting that is written to Lang.
			contactV7Dto.PreferredLocale = SettingsProvider.Language;

		}

		public void SetDefaultContactAddressValues(ContactAddressV3Dto contactAddressV3Dto)
		{
			if(contactAddressV3Dto == null)
				throw new ArgumentNullException("contactAddressV3Dto");

			// State or province gets the fixed SPECIFIED id, whatever the input address holds.
			contactAddressV3Dto.StateProvince = new NamedReferenceDto { Id = "SPECIFIED" };

            contactAddressV3Dto.ApiVersion = "3";
			contactAddressV3Dto.Lang = SettingsProvider.Language;
			contactAddressV3Dto.Created = "0001-01-01T00:00:00.0000000Z";
			contactAddressV3Dto.Updated = "0001-01-01T00:00:00.0000000Z";
            contactAddressV3Dto.Id = null;
            // Address type is fixed to BUSINESS, and the address is marked primary further down.
            contactAddressV3Dto.AddressType = new NamedReferenceDto() { Id = "BUSINESS" };
			contactAddressV3Dto.Country = new NamedReferenceDto { Id = SettingsProvider.CountryId };
			// The name is set on the reference created on the line above, so the two lines must
			// stay in this order or Country is still null here.
			contactAddressV3Dto.Country.Name = SettingsProvider.CountryName;
			contactAddressV3Dto.IsPrimary = true;
		}
		#endregion
	}
}
