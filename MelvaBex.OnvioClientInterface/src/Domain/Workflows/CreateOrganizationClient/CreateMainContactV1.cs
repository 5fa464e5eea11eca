/*
 * Builds the main contact for an organization client from the input and the settings, and sends it
 * to the contact repository. The client name fills full name, display name and doing-business-as
 * alike, while language, display format and entity type come from the settings provider. Phone,
 * address and email values are written into the objects held in state.PhoneNumber,
 * state.ContactAddress and state.ContactEmail. CreateNewObjectsIfNeededV1 appends those objects to
 * the contact's own arrays when it creates them, so filling them also fills the DTO that is sent.
 */
using MelvaBex.CoreServices.Web.Models;
using MelvaBex.CoreServices.Web.Models.Common;
using MelvaBex.OnvioClientInterface.Domain.Components;
using MelvaBex.OnvioClientInterface.Domain.Constants;
using MelvaBex.OnvioClientInterface.Domain.Models.CreateOrganizationClient;
using MelvaBex.OnvioClientInterface.Domain.RetryPolicies;
using MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient.Interfaces;
using System.Linq;


namespace MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient
{
    public class CreateMainContactV1 : BaseActivity<CreateOrganizationClientModelV2, CreateOrganizationClientModelStateV2>, ICreateMainContactV1
    {
        /// <summary>
        /// Creates Main Contact information.
        /// </summary>
        public CreateMainContactV1(WorkflowEnvironment workflowEnvironment) : base(workflowEnvironment) { }

        public override void Execute(CreateOrganizationClientModelV2 inputData, CreateOrganizationClientModelStateV2 state)
        {
            state.MainContact.Dto.CompanyId = state.CompanyId;
            state.MainContact.Dto.FullName = inputData.ClientName;
            state.MainContact.Dto.DisplayAs = inputData.ClientName;
            state.MainContact.Dto.DoingBusinessAs = inputData.ClientName;
            state.MainContact.Dto.DisplayAsFormat = new NamedReferenceDto()
            {
                Id = WorkflowEnvironment.SettingsProvider.OrganizationContactDisplayAsFormat
            };
            state.MainContact.Dto.EntityType = new NamedReferenceDto()
            {
                Id = WorkflowEnvironment.SettingsProvider.OrganizationContactEntityType
            };
            state.MainContact.Dto.Lang = WorkflowEnvironment.SettingsProvider.Language;
            state.MainContact.Dto.PreferredLocale = WorkflowEnvironment.SettingsProvider.Language;
            // Client center access and confidentiality are always switched off for a contact
            // created here.
            state.MainContact.Dto.IsClientCenterEnabled = false;
            state.MainContact.Dto.IsConfidential = false;
            // Only the first phone of the input is used; any further entries are ignored.
            if (inputData.ContactPhones != null && inputData.ContactPhones.Any())
            {
                state.PhoneNumber.PhoneNumber = inputData.ContactPhones.First().PhoneNumber;
                state.PhoneNumber.PhoneType = new NamedReferenceDto()
                {
                    Id = inputData.ContactPhones.First().PhoneType
                };
                state.PhoneNumber.Extension = inputData.ContactPhones.First().Extension;
                state.PhoneNumber.IsPrimary = inputData.ContactPhones.First().IsPrimary;
            }
            else
            {
                // With no input phones, the phone array is reset to empty, replacing any
                // placeholder phone it held, so no blank phone is sent.
                state.MainContact.Dto.PhoneNumbers = new ContactPhoneV1Dto[] { };
            }
            // ContactAddresses must hold at least one entry, because First() throws on an empty
            // sequence and on null. Only that first address is used.
            state.ContactAddress.AddressType = new NamedReferenceDto()
            {
                Id = inputData.ContactAddresses.First().AddressType
            };
            state.ContactAddress.AddressLine1 = inputData.ContactAddresses.First().AddressLine1;
            state.ContactAddress.AddressLine2 = inputData.ContactAddresses.First().AddressLine2;
            state.ContactAddress.AddressLine3 = inputData.ContactAddresses.First().AddressLine3;
            state.ContactAddress.AddressLine4 = inputData.ContactAddresses.First().AddressLine4;
            state.ContactAddress.Country = new NamedReferenceDto()
            {
                Id = inputData.ContactAddresses.First().Country
            };
            state.ContactAddress.City = inputData.ContactAddresses.First().City;
            // The state or province is passed as free text in Name, paired with the fixed id
            // SPECIFIED.
            state.ContactAddress.StateProvince = new NamedReferenceDto()
            {
                Id = "SPECIFIED",
                Name = inputData.ContactAddresses.First().StateProvince
            };
            state.ContactAddress.PostalCode = inputData.ContactAddresses.First().PostalCode;
            // The single address is made primary and every other usage flag is cleared.
            state.ContactAddress.IsPrimary = true;
            state.ContactAddress.IsTax = false;
            state.ContactAddress.IsRegistered = false;
            state.ContactAddress.IsTrading = false;
            state.ContactAddress.IsMailing = false;
            state.ContactAddress.IsPayroll = false;
            state.ContactAddress.IsPrincipal = false;
            state.ContactEmail.EmailAddress = inputData.ContactEmailAddress;
            state.ContactEmail.IsPrimary = true;
            // The Id returned here is what the client, national identity and relationship steps
            // later read from state.MainContact.Id.
            state.MainContact.Dto = WorkflowEnvironment.CoreContactRepository.Send(state.MainContact.Operation, state.CompanyId, state.MainContact.Id, state.MainContact.Dto);
            state.MainContact.Id = state.MainContact.Dto.Id;
        }
    }
}
