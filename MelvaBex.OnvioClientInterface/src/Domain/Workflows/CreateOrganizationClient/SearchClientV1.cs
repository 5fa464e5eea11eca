/*
 * Looks up a client by client code within the state's company and decides whether the workflow
 * creates it or updates an existing one. If a match exists and updating is not allowed, it raises
 * a validation error. Otherwise a match switches the client operation to PUT and copies the
 * existing client and primary contact ids into the workflow state.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using MelvaBex.OnvioClientInterface.Domain.Components;
using MelvaBex.OnvioClientInterface.Domain.Models.CreateOrganizationClient;
using MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient.Interfaces;
using MelvaBex.OnvioClientInterface.Exceptions;
using MelvaBex.OnvioClientInterface.Exceptions.ValidationExceptionDetails;

namespace MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient
{
    public class SearchClientV1 : BaseActivity<CreateOrganizationClientModelV2, CreateOrganizationClientModelStateV2>, ISearchClientV1
    {
        public SearchClientV1(WorkflowEnvironment workflowEnvironment) : base(workflowEnvironment)
        {
        }

        public override void Execute(CreateOrganizationClientModelV2 inputData, CreateOrganizationClientModelStateV2 state)
        {
            // Only the first search hit is kept. With no hits Dto is null, so the operation and
            // ids stay as they were and the client is treated as new.
            state.Client.Dto = this.WorkflowEnvironment.CoreClientV3Repository
                .SearchByClientCodeWithPost(state.CompanyId, inputData.ClientCode)
                .Items.FirstOrDefault();

            if (state.Client.Dto != null && !inputData.UpdateClientIfExists)
            {
                throw new ValidationException(new List<ValidationExceptionDetail>
            {
                new DuplicatedValueDetail("inputData.ClientCode")
            });
            }

            if (state.Client.Dto != null)
            {
                // PUT together with the found Id turns the client step into an update of the
                // existing record.
                state.Client.Operation = HttpMethod.Put;
                state.Client.Id = state.Client.Dto.Id;
                state.MainContact.Id = state.Client.Dto.PrimaryContact.Id;
            }
        }
    }
}
