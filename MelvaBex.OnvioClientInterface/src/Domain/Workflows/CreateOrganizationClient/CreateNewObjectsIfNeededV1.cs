/*
 * Makes sure every object the create-client workflow fills later exists in state, creating each
 * one that is null and giving it default values from DefaultDtoValues. Objects already present are
 * left untouched. New phone, address and email objects are appended to the main contact's arrays,
 * and state keeps a reference to each. The other activities can therefore fill them through state
 * while the contact DTO carries them.
 */
using MelvaBex.CoreServices.Web.Models;
using MelvaBex.CoreServices.Web.Models.Common;
using MelvaBex.OnvioClientInterface.Domain.Components;
using MelvaBex.OnvioClientInterface.Domain.Constants;
using MelvaBex.OnvioClientInterface.Domain.Models.CreateOrganizationClient;
using MelvaBex.OnvioClientInterface.Domain.RetryPolicies;
using MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient.Interfaces;
using System.Collections.Generic;
using System.Linq;


namespace MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient
{
    public class CreateNewObjectsIfNeededV1 : BaseActivity<CreateOrganizationClientModelV2, CreateOrganizationClientModelStateV2>, ICreateNewObjectsIfNeededV1
    {

        /// <summary>
        /// Creates new Objects if they are not present.
        /// </summary>
        public CreateNewObjectsIfNeededV1(WorkflowEnvironment workflowEnvironment) : base(workflowEnvironment) { }

        public override void Execute(CreateOrganizationClientModelV2 inputData, CreateOrganizationClientModelStateV2 state)
        {
            // The main contact is handled first because the phone, address and email branches
            // below read its arrays.
            if (state.MainContact.Dto == null)
            {
                state.MainContact.Dto = new ContactV7Dto();
                WorkflowEnvironment.DefaultDtoValues.SetDefaultContactValues(state.MainContact.Dto);
            }
            if (state.PhoneNumber == null)
            {
                // The List constructor copies the existing phones, the new one is appended and the
                // array is replaced, so earlier entries stay in place. The assignment inside Add
                // puts that same instance in state.PhoneNumber.
                var phones = new List<ContactPhoneV1Dto>(state.MainContact.Dto.PhoneNumbers);
                phones.Add(state.PhoneNumber = new ContactPhoneV1Dto());
                state.MainContact.Dto.PhoneNumbers = phones.ToArray();
                WorkflowEnvironment.DefaultDtoValues.SetDefaultContactPhoneValues(state.PhoneNumber);
            }
            if (state.ContactAddress == null)
            {
                var addresses = new List<ContactAddressV3Dto>(state.MainContact.Dto.Addresses);
                addresses.Add(state.ContactAddress = new ContactAddressV3Dto());
                state.MainContact.Dto.Addresses = addresses.ToArray();
                WorkflowEnvironment.DefaultDtoValues.SetDefaultContactAddressValues(state.ContactAddress);
            }
            // The relationship DTO only gets defaults here; CreateContactRelationshipV3 later sets
            // its contact and relationship side.
            if (state.ContactRelationship.Dto == null)
            {
                state.ContactRelationship.Dto = new ContactRelationshipExpansionV4Dto();
                WorkflowEnvironment.DefaultDtoValues.SetDefaultContactRelationshipValues(state.ContactRelationship.Dto);
                WorkflowEnvironment.DefaultDtoValues.SetDefaultContactRelationshipValues(state.ContactRelationship.Dto);
            }
            if (state.RelatedContact.Dto == null)
            {
                state.RelatedContact.Dto = new ContactV7Dto();
                WorkflowEnvironment.DefaultDtoValues.SetDefaultContactValues(state.RelatedContact.Dto);
            }
            if (state.ContactEmail == null)
            {
                // The related contact's EmailAddresses is set to the very same array as the main
                // contact's, so both contacts carry the new email entry.
                var emails = new List<ContactEmailV2Dto>(state.MainContact.Dto.EmailAddresses);
                emails.Add(state.ContactEmail = new ContactEmailV2Dto());
                state.MainContact.Dto.EmailAddresses = emails.ToArray();
                state.RelatedContact.Dto.EmailAddresses = state.MainContact.Dto.EmailAddresses;

                WorkflowEnvironment.DefaultDtoValues.SetDefaultContactEmailValues(state.ContactEmail);
            }
            if (state.NationalIdentity == null)
            {
                state.NationalIdentity = new NationalIdentityV1Dto();
                WorkflowEnvironment.DefaultDtoValues.SetDefaultContactNationalIdentityValues(state.NationalIdentity);
            }
            if (state.Client.Dto == null)
            {
                state.Client.Dto = new ClientV3Dto();
                WorkflowEnvironment.DefaultDtoValues.SetDefaultClientValues(state.Client.Dto);
            }
        }
    }
}
