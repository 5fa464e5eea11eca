/*
 * Loads the related contact that the relationship lookup identified and, if it exists, switches it
 * to update and takes its primary email.
 */
using System.Linq;
using System.Net.Http;
using MelvaBex.OnvioClientInterface.Domain.Components;
using MelvaBex.OnvioClientInterface.Domain.Models.CreateOrganizationClient;
using MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient.Interfaces;

namespace MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient
{
    public class GetRelatedContactV1 : BaseActivity<CreateOrganizationClientModelV2, CreateOrganizationClientModelStateV2>, IGetRelatedContactV1
    {
        public GetRelatedContactV1(WorkflowEnvironment workflowEnvironment) : base(workflowEnvironment)
        {
        }

        public override void Execute(CreateOrganizationClientModelV2 inputData, CreateOrganizationClientModelStateV2 state)
        {
            state.RelatedContact.Dto = this.WorkflowEnvironment.CoreContactRepository.Get(state.CompanyId, state.RelatedContact.Id);
            if (state.RelatedContact.Dto != null)
            {
                state.RelatedContact.Operation = HttpMethod.Put;
                // This runs after GetMainContactV1, so it replaces the main contact's primary
                // email in state.ContactEmail. CreateRelatedContactV1 later overwrites this entry
                // with the input address.
                state.ContactEmail = state.RelatedContact.Dto.EmailAddresses.Where(p => p.IsPrimary.HasValue && p.IsPrimary.Value).FirstOrDefault();
            }
        }
    }
}
