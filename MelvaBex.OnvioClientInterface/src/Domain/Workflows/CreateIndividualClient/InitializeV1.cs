/*
 * Resets the shared state at the start of a run and reads the company id from the current session
 * binding.
 */
using System.Net.Http;
using MelvaBex.CoreServices.Web.Models;
using MelvaBex.OnvioClientInterface.Domain.Components;
using MelvaBex.OnvioClientInterface.Domain.Models;
using MelvaBex.OnvioClientInterface.Domain.Models.CreateIndividualClient;
using MelvaBex.OnvioClientInterface.Domain.Workflows.CreateIndividualClient.Interfaces;

namespace MelvaBex.OnvioClientInterface.Domain.Workflows.CreateIndividualClient
{
    public class InitializeV1 : BaseActivity<CreateIndividualClientModelV2, CreateIndividualClientStateV2>, IInitializeV1
    {
        public InitializeV1(WorkflowEnvironment workflowEnvironment)
        :base(workflowEnvironment)
        {
        }

        public override void Execute(CreateIndividualClientModelV2 inputData, CreateIndividualClientStateV2 state)
        {
            state.MainContact = new OperationData<ContactV7Dto>();
            state.Client = new OperationData<ClientV3Dto>();
            // Both start as Post, meaning create; a step that finds an existing record can switch
            // to Put.
            state.MainContact.Operation = HttpMethod.Post;
            state.Client.Operation = HttpMethod.Post;

            // Nulling these makes the object-creation step build fresh ones unless a lookup fills
            // them first.
            state.PhoneNumber = null;
            state.ContactAddress = null;
            state.ContactEmail = null;

            var sessionBindingV1Dto = WorkflowEnvironment.SecuritySessionBindingV1Repository.Get();
            // Repository calls in the other steps take this value as their company.
            state.CompanyId = sessionBindingV1Dto.ApplicationConfiguration["CompanyId"];
        }
    }
}
