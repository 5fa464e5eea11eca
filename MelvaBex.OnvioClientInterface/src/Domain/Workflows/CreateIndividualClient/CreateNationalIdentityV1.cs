/*
 * Fills the national identity DTO with the company, the saved main contact's Id and the input's
 * kind and value, then puts it through the repository and keeps the result in state.
 */
using MelvaBex.CoreServices.Web.Models.Common;
using MelvaBex.OnvioClientInterface.Domain.Components;
using MelvaBex.OnvioClientInterface.Domain.Models.CreateIndividualClient;
using MelvaBex.OnvioClientInterface.Domain.Workflows.CreateIndividualClient.Interfaces;

namespace MelvaBex.OnvioClientInterface.Domain.Workflows.CreateIndividualClient
{
    public class CreateNationalIdentityV1 : BaseActivity<CreateIndividualClientModelV2, CreateIndividualClientStateV2>, ICreateNationalIdentityV1
    {
        public CreateNationalIdentityV1(WorkflowEnvironment workflowEnvironment)
            : base(workflowEnvironment)
        {
        }

        public override void Execute(CreateIndividualClientModelV2 inputData, CreateIndividualClientStateV2 state)
        {
            state.NationalIdentity.CompanyId = state.CompanyId;
            state.NationalIdentity.ContactId = state.MainContact.Id;
            state.NationalIdentity.Kind = new NamedReferenceDto { Id = inputData.Kind };
            state.NationalIdentity.Identity = inputData.Identity;

            // The kind is passed to the Put as well as set on the DTO, and the stored result
            // replaces the state copy; the contact Id must already come from the saved contact.
            state.NationalIdentity = WorkflowEnvironment.CoreNationalIdentityRepository.Put(
                state.CompanyId, 
                state.MainContact.Id, 
                inputData.Kind, 
                state.NationalIdentity);
        }
    }
}
