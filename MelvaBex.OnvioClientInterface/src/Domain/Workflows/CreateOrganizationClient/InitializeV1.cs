/*
 * Resets the shared state at the start of each run and reads the company id from the current
 * security session.
 */
using System.Net.Http;
using MelvaBex.CoreServices.Web.Models;
using MelvaBex.OnvioClientInterface.Domain.Components;
using MelvaBex.OnvioClientInterface.Domain.Models;
using MelvaBex.OnvioClientInterface.Domain.Models.CreateOrganizationClient;
using MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient.Interfaces;

namespace MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient
{
    public class InitializeV1 : BaseActivity<CreateOrganizationClientModelV2, CreateOrganizationClientModelStateV2>, IInitializeV1
    {
        public InitializeV1(
            WorkflowEnvironment workflowEnvironment
        ) :
            base(workflowEnvironment)
        {
        }

        public override void Execute(CreateOrganizationClientModelV2 inputData, CreateOrganizationClientModelStateV2 state)
		{
            // New OperationData objects discard anything an earlier run left in the same state
            // object. Every record starts as POST, and the lookup steps switch it to PUT only when
            // they find an existing record.
            state.MainContact = new OperationData<ContactV7Dto>();
            state.Client = new OperationData<ClientV3Dto>();
            state.ContactRelationship = new OperationData<ContactRelationshipExpansionV4Dto>();
            state.RelatedContact = new OperationData<ContactV7Dto>();

            state.MainContact.Operation = HttpMethod.Post;
            state.Client.Operation = HttpMethod.Post;
            state.ContactRelationship.Operation = HttpMethod.Post;
            state.RelatedContact.Operation = HttpMethod.Post;

            state.PhoneNumber = null;
            state.ContactAddress = null;
            state.ContactEmail = null;
            
            var sessionBindings = WorkflowEnvironment.SecuritySessionBindingV1Repository.Get();
            // CompanyId is read from the session's application configuration under the key
            // "CompanyId", and every later step passes it to its repository calls.
            state.CompanyId = sessionBindings.ApplicationConfiguration["CompanyId"];
        }
    }
}
