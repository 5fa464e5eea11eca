/*
 * Clears the main contact's stored national identities of every kind except the input kind, by
 * blanking each identity value and saving the changed entry back.
 */
using System;
using System.Linq;
using System.Net.Http;
using MelvaBex.OnvioClientInterface.Domain.Components;
using MelvaBex.OnvioClientInterface.Exceptions;
using MelvaBex.OnvioClientInterface.Domain.Models.CreateOrganizationClient;
using MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient.Interfaces;
using MelvaBex.OnvioClientInterface.Resources;

namespace MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient
{
    public class GetNationalIdentityV1 : BaseActivity<CreateOrganizationClientModelV2, CreateOrganizationClientModelStateV2>, IGetNationalIdentityV1
    {
        public GetNationalIdentityV1(WorkflowEnvironment workflowEnvironment) : base(workflowEnvironment)
        {
        }

        public override void Execute(CreateOrganizationClientModelV2 inputData, CreateOrganizationClientModelStateV2 state)
        {
            foreach (var identity in this.WorkflowEnvironment.CoreNationalIdentityRepository.Get(state.CompanyId, state.MainContact.Id).Where(p => !String.IsNullOrEmpty(p.Identity)))
            {
                // Entries with an empty identity were filtered out above, so only filled ones are
                // rewritten. For example, with input kind A and stored values for kinds A and B,
                // only B is put back, with an empty string.
                if (identity.Kind.Id != inputData.Kind)
                {
                    identity.Identity = String.Empty;
                    WorkflowEnvironment.CoreNationalIdentityRepository.Put(state.CompanyId, state.MainContact.Id, identity.Kind.Id, identity);
                }
            }
        }
    }
}
