/*
 * Records the input identity value and kind as the main contact's national identity through a Put
 * to the repository, then stores the object the repository returns in state.
 */
using MelvaBex.CoreServices.Web.Models;
using MelvaBex.CoreServices.Web.Models.Common;
using MelvaBex.OnvioClientInterface.Domain.Components;
using MelvaBex.OnvioClientInterface.Domain.Constants;
using MelvaBex.OnvioClientInterface.Domain.Models.CreateOrganizationClient;
using MelvaBex.OnvioClientInterface.Domain.RetryPolicies;
using MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient.Interfaces;


namespace MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient
{
    public class CreateNationalIdentityV1 : BaseActivity<CreateOrganizationClientModelV2, CreateOrganizationClientModelStateV2>, ICreateNationalIdentityV1
    {
        /// <summary>
        /// Creates National Identity information.
        /// </summary>
        public CreateNationalIdentityV1(WorkflowEnvironment workflowEnvironment) : base(workflowEnvironment) { }
        public override void Execute(CreateOrganizationClientModelV2 inputData, CreateOrganizationClientModelStateV2 state)
        {
            state.NationalIdentity.CompanyId = state.CompanyId;
            // Needs state.MainContact.Id, which the main contact's Send sets; the same contact id
            // and the company id also key the Put.
            state.NationalIdentity.ContactId = state.MainContact.Id;
            state.NationalIdentity.Kind = new NamedReferenceDto()
            {
                Id = inputData.Kind
            };
            state.NationalIdentity.Identity = inputData.Identity;
            // The Put is addressed by company, contact and kind, and its result replaces
            // state.NationalIdentity.
            state.NationalIdentity = WorkflowEnvironment.CoreNationalIdentityRepository.Put(state.CompanyId, state.MainContact.Id, inputData.Kind, state.NationalIdentity);
        }
    }
}
