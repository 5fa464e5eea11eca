/*
 * Loads the main contact by the id already in state. If it exists, the contact is switched to
 * update, and its primary phone number, address and email are picked for later steps.
 */
using System.Linq;
using System.Net.Http;
using MelvaBex.OnvioClientInterface.Domain.Components;
using MelvaBex.OnvioClientInterface.Domain.Models.CreateOrganizationClient;
using MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient.Interfaces;

namespace MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient
{
    public class GetMainContactV1 : BaseActivity<CreateOrganizationClientModelV2, CreateOrganizationClientModelStateV2>, IGetMainContactV1
    {
        public GetMainContactV1(WorkflowEnvironment workflowEnvironment) : base(workflowEnvironment)
        {
        }

        public override void Execute(CreateOrganizationClientModelV2 inputData, CreateOrganizationClientModelStateV2 state)
        {
            state.MainContact.Dto = this.WorkflowEnvironment.CoreContactRepository.Get(state.CompanyId, state.MainContact.Id);
            if (state.MainContact.Dto != null)
            {
                state.MainContact.Id = state.MainContact.Dto.Id;
                state.MainContact.Operation = HttpMethod.Put;
                // Only entries whose IsPrimary is set and true count, so a null IsPrimary is
                // treated as not primary. FirstOrDefault leaves the field null when none qualify,
                // and the email picked here is replaced if a related contact is loaded later.
                state.PhoneNumber   = state.MainContact.Dto.PhoneNumbers.Where(p => p.IsPrimary.HasValue && p.IsPrimary.Value).FirstOrDefault();
                state.ContactAddress = state.MainContact.Dto.Addresses.Where(p => p.IsPrimary.HasValue && p.IsPrimary.Value).FirstOrDefault();
                state.ContactEmail  = state.MainContact.Dto.EmailAddresses.Where(p => p.IsPrimary.HasValue && p.IsPrimary.Value).FirstOrDefault();
            }
        }
    }
}
