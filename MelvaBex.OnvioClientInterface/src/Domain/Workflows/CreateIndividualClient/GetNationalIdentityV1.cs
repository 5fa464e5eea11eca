/*
 * Clears the value of each stored national identity of the contact whose kind differs from the
 * input kind, writing each change back.
 */
using System.Linq;
using MelvaBex.OnvioClientInterface.Domain.Components;
using MelvaBex.OnvioClientInterface.Domain.Models.CreateIndividualClient;
using MelvaBex.OnvioClientInterface.Domain.Workflows.CreateIndividualClient.Interfaces;

namespace MelvaBex.OnvioClientInterface.Domain.Workflows.CreateIndividualClient
{
    public class GetNationalIdentityV1 : BaseActivity<CreateIndividualClientModelV2, CreateIndividualClientStateV2>, IGetNationalIdentityV1
    {
        public GetNationalIdentityV1(WorkflowEnvironment workflowEnvironment)
            : base(workflowEnvironment)
        {
        }

        public override void Execute(CreateIndividualClientModelV2 inputData, CreateIndividualClientStateV2 state)
        {
            var nationalIdentities = WorkflowEnvironment.CoreNationalIdentityRepository.Get(state.CompanyId, state.MainContact.Id);

            // Entries with an empty value are skipped, so already cleared ones are not written
            // again. Example: stored kinds X and Y both with values, input kind Y: only X is
            // cleared and put.
            foreach (var national in nationalIdentities.Where(p => !string.IsNullOrEmpty(p.Identity)))
            {
                if (national.Kind.Id != inputData.Kind)
                {
                    national.Identity = string.Empty;
                    WorkflowEnvironment.CoreNationalIdentityRepository.Put(state.CompanyId, state.MainContact.Id, national.Kind.Id, national);
                }
            }
        }
    }
}
