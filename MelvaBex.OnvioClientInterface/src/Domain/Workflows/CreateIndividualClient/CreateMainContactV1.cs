/*
 * Copies the input's name, first phone, first address and email into the main contact DTO and its
 * child objects held in state, then saves the contact and grants client access to it. The child
 * objects were already linked into the contact's arrays, so setting their fields here changes what
 * is sent. The saved contact's Id is written back to state for the later identity and client
 * steps.
 */
using System.Linq;
using MelvaBex.CoreServices.Web.Models;
using MelvaBex.CoreServices.Web.Models.Common;
using MelvaBex.OnvioClientInterface.Domain.Components;
using MelvaBex.OnvioClientInterface.Domain.Models.CreateIndividualClient;
using MelvaBex.OnvioClientInterface.Domain.Workflows.CreateIndividualClient.Interfaces;

namespace MelvaBex.OnvioClientInterface.Domain.Workflows.CreateIndividualClient
{
    public class CreateMainContactV1 : BaseActivity<CreateIndividualClientModelV2, CreateIndividualClientStateV2>, ICreateMainContactV1 
    {
        public CreateMainContactV1(WorkflowEnvironment workflowEnvironment)
            : base(workflowEnvironment)
        {
        }

        public override void Execute(CreateIndividualClientModelV2 inputData, CreateIndividualClientStateV2 state)
        {
            state.MainContact.Dto.CompanyId = state.CompanyId;
            state.MainContact.Dto.GivenName = inputData.ContactFirstName;
            state.MainContact.Dto.FamilyName = inputData.ContactLastName;
            // Full name is first then last, while DisplayAs is reversed: "Ann" and "Lee" give "Ann
            // Lee" and "Lee, Ann".
            state.MainContact.Dto.FullName = inputData.ContactFirstName + " " + inputData.ContactLastName;
            state.MainContact.Dto.DisplayAs = inputData.ContactLastName + ", " + inputData.ContactFirstName;
            state.MainContact.Dto.DisplayAsFormat = new NamedReferenceDto { Id = WorkflowEnvironment.SettingsProvider.IndividualContactDisplayAsFormat };
            state.MainContact.Dto.EntityType = new NamedReferenceDto { Id = WorkflowEnvironment.SettingsProvider.IndividualContactEntityType };
            state.MainContact.Dto.IsClientCenterEnabled = true;
            state.MainContact.Dto.Lang = WorkflowEnvironment.SettingsProvider.Language;
            state.MainContact.Dto.PreferredLocale = WorkflowEnvironment.SettingsProvider.Language;
            state.MainContact.Dto.IsConfidential = false;

            // Only the first phone in the input is used; any others are ignored.
            if (inputData.ContactPhones != null && inputData.ContactPhones.Any())
            {
                state.PhoneNumber.PhoneNumber = inputData.ContactPhones.First().PhoneNumber;
                state.PhoneNumber.PhoneType = new NamedReferenceDto { Id = inputData.ContactPhones.First().PhoneType };
                state.PhoneNumber.Extension = inputData.ContactPhones.First().Extension;
                state.PhoneNumber.IsPrimary = inputData.ContactPhones.First().IsPrimary;
            }
            else
            {
                // With no input phones the contact is sent with an empty phone list, which also
                // drops any phone object placed in the array earlier.
                state.MainContact.Dto.PhoneNumbers = new ContactPhoneV1Dto[0];
            }

            // At least one address is expected: First throws on an empty list and on a null one.
            state.ContactAddress.AddressType = new NamedReferenceDto { Id = inputData.ContactAddresses.First().AddressType };
            state.ContactAddress.AddressLine1 = inputData.ContactAddresses.First().AddressLine1;
            state.ContactAddress.AddressLine2 = inputData.ContactAddresses.First().AddressLine2;
            state.ContactAddress.AddressLine3 = inputData.ContactAddresses.First().AddressLine3;
            state.ContactAddress.AddressLine4 = inputData.ContactAddresses.First().AddressLine4;
            state.ContactAddress.Country = new NamedReferenceDto { Id = inputData.ContactAddresses.First().Country };
            state.ContactAddress.City = inputData.ContactAddresses.First().City;
            // The state or province text goes in Name, with the reference id fixed.
            state.ContactAddress.StateProvince = new NamedReferenceDto { Id = "SPECIFIED", Name = inputData.ContactAddresses.First().StateProvince };
            // This replaces the Country set above, adding the country name from settings, so the
            // sent country carries that name whatever code the input gives.
            state.ContactAddress.Country = new NamedReferenceDto { Id = inputData.ContactAddresses.First().Country, Name = WorkflowEnvironment.SettingsProvider.CountryName };
            state.ContactAddress.PostalCode = inputData.ContactAddresses.First().PostalCode;
            // Only the primary flag is set; every other address role is cleared.
            state.ContactAddress.IsPrimary = true;
            state.ContactAddress.IsTax = false;
            state.ContactAddress.IsRegistered = false;
            state.ContactAddress.IsTrading = false;
            state.ContactAddress.IsMailing = false;
            state.ContactAddress.IsPayroll = false;
            state.ContactAddress.IsPrincipal = false;

            state.ContactEmail.EmailAddress = inputData.ContactEmailAddress;
            state.ContactEmail.IsPrimary = true;

            // Send creates or updates depending on Operation; the returned DTO replaces the local
            // one.
            state.MainContact.Dto = WorkflowEnvironment.CoreContactRepository.Send(state.MainContact.Operation, state.CompanyId, state.MainContact.Id, state.MainContact.Dto);
            state.MainContact.Id = state.MainContact.Dto.Id;
            // Client access is granted using the Id just returned, so it has to follow the save.
            WorkflowEnvironment.CoreContactRepository.ClientAccessPut(state.CompanyId, state.MainContact.Id);
        }
    }
}
