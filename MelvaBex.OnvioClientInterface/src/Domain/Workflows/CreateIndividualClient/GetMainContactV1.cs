/*
 * Loads the main contact by its Id and, when found, marks it for update and picks its primary
 * phone, address and email into state.
 */
using System.Linq;
using System.Net.Http;
using MelvaBex.OnvioClientInterface.Domain.Components;
using MelvaBex.OnvioClientInterface.Domain.Models.CreateIndividualClient;
using MelvaBex.OnvioClientInterface.Domain.Workflows.CreateIndividualClient.Interfaces;

namespace MelvaBex.OnvioClientInterface.Domain.Workflows.CreateIndividualClient
{
    public class GetMainContactV1 : BaseActivity<CreateIndividualClientModelV2, CreateIndividualClientStateV2>, IGetMainContactV1
    {
        public GetMainContactV1(WorkflowEnvironment workflowEnvironment)
            : base(workflowEnvironment)
        {
        }

        public override void Execute(CreateIndividualClientModelV2 inputData, CreateIndividualClientStateV2 state)
        {
            state.MainContact.Dto = WorkflowEnvironment.CoreContactRepository.Get(state.CompanyId, state.MainContact.Id);

            if (state.MainContact.Dto != null)
            {
                state.MainContact.Id = state.MainContact.Dto.Id;
                // Put makes the later save update this contact instead of creating a new one.
                state.MainContact.Operation = HttpMethod.Put;
                // An entry counts as primary only if IsPrimary is set and true; with none,
                // FirstOrDefault yields null, which later lets a new default object be created.
                state.PhoneNumber = state.MainContact.Dto.PhoneNumbers.Where(p => p.IsPrimary != null && p.IsPrimary.Value).FirstOrDefault();
                state.ContactAddress = state.MainContact.Dto.Addresses.Where(p => p.IsPrimary != null && p.IsPrimary.Value).FirstOrDefault();
                state.ContactEmail = state.MainContact.Dto.EmailAddresses.Where(p => p.IsPrimary != null && p.IsPrimary.Value).FirstOrDefault();
            }
        }
    }
}
