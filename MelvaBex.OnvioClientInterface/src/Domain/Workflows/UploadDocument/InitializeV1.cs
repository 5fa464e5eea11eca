/*
 * Prepares the shared state at the start of an upload. It clears the values that later steps fill
 * in or test, and reads the company id from the current session binding. The client and contact
 * lookups in later steps are keyed by that CompanyId.
 */
using MelvaBex.CoreServices.Web.Models;
using MelvaBex.OnvioClientInterface.Domain.Components;
using MelvaBex.OnvioClientInterface.Domain.Models;
using MelvaBex.OnvioClientInterface.Domain.Models.UploadDocument;
using MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument.Interfaces;

namespace MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument
{
    public class InitializeV1 : BaseActivity<UploadDocumentModelV1, UploadDocumentModelStateV1>, IInitializeV1
    {
        public InitializeV1(WorkflowEnvironment workflowEnvironment) : base(workflowEnvironment)
        {
        }

        public override void Execute(UploadDocumentModelV1 inputData, UploadDocumentModelStateV1 state)
        {
            state.ProjectId = null;
            state.Client = new OperationData<ClientV3Dto>();
            state.MainContact = new OperationData<ContactV7Dto>();
            state.PermissionContactId = null;
            // DocumentId is not reset here. SearchDocumentV1 assigns it before DeleteDocumentV0
            // reads it.
            state.DocumentExists = null;

            var sessionBindingsV1Dto = WorkflowEnvironment.SecuritySessionBindingV1Repository.Get();
            state.CompanyId = sessionBindingsV1Dto.ApplicationConfiguration["CompanyId"];
        }
    }
}
