/*
 * Makes sure each DTO the later steps write into exists, creating new ones with default values
 * only where the state holds null, so objects loaded earlier are kept. A new phone, address or
 * email is both stored in state and appended to the matching array of the main contact DTO, so
 * later edits through state reach the contact that gets sent.
 */
using System.Collections.Generic;
using MelvaBex.CoreServices.Web.Models;
using MelvaBex.OnvioClientInterface.Domain.Components;
using MelvaBex.OnvioClientInterface.Domain.Models.CreateIndividualClient;
using MelvaBex.OnvioClientInterface.Domain.Workflows.CreateIndividualClient.Interfaces;

namespace MelvaBex.OnvioClientInterface.Domain.Workflows.CreateIndividualClient
{
    public class CreateNewObjectsIfNeededV1 : BaseActivity<CreateIndividualClientModelV2, CreateIndividualClientStateV2>, ICreateNewObjectsIfNeededV1
    {
        public CreateNewObjectsIfNeededV1(WorkflowEnvironment workflowEnvironment)
            : base(workflowEnvironment)
        {
        }

        public override void Execute(CreateIndividualClientModelV2 inputData, CreateIndividualClientStateV2 state)
        {
            // The contact is ensured first because the following blocks append to its arrays.
            if (state.MainContact.Dto == null)
            {
                state.MainContact.Dto = new ContactV7Dto();
                WorkflowEnvironment.DefaultDtoValues.SetDefaultContactValues(state.MainContact.Dto);
            }

            if (state.PhoneNumber == null)
            {
                // The List constructor throws on a null array, so the contact DTO must carry a
                // PhoneNumbers array here; an array with one phone becomes two entries, the new
                // one last.
                var phoneNumbers = new List<ContactPhoneV1Dto>(state.MainContact.Dto.PhoneNumbers);
                phoneNumbers.Add(state.PhoneNumber = new ContactPhoneV1Dto());
                state.MainContact.Dto.PhoneNumbers = phoneNumbers.ToArray();
                // Defaults are set after appending; since the array holds the same object, they
                // show up in the contact too.
                WorkflowEnvironment.DefaultDtoValues.SetDefaultContactPhoneValues(state.PhoneNumber);
            }

            if (state.ContactAddress == null)
            {
                var contactAddress = new List<ContactAddressV3Dto>(state.MainContact.Dto.Addresses);
                contactAddress.Add(state.ContactAddress = new ContactAddressV3Dto());
                state.MainContact.Dto.Addresses = contactAddress.ToArray();
                WorkflowEnvironment.DefaultDtoValues.SetDefaultContactAddressValues(state.ContactAddress);
            }

            if (state.ContactEmail == null)
            {
                var contactEmail = new List<ContactEmailV2Dto>(state.MainContact.Dto.EmailAddresses);
                contactEmail.Add(state.ContactEmail = new ContactEmailV2Dto());
                state.MainContact.Dto.EmailAddresses = contactEmail.ToArray();
                WorkflowEnvironment.DefaultDtoValues.SetDefaultContactEmailValues(state.ContactEmail);
            }

            // The national identity is kept in state only and is not attached to the contact.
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
