/*
 * Loads the client's primary contact and makes it the default permission holder. It needs
 * CompanyId from InitializeV1 and the client record from SearchClientV1. It fills MainContact and
 * copies the contact's id into both MainContact.Id and PermissionContactId.
 */
using MelvaBex.OnvioClientInterface.Domain.Components;
using MelvaBex.OnvioClientInterface.Domain.Models.UploadDocument;
using MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument.Interfaces;

namespace MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument
{
    public class GetMainContactV1 : BaseActivity<UploadDocumentModelV1, UploadDocumentModelStateV1>,
        IGetMainContactV1
    {
        public GetMainContactV1(WorkflowEnvironment workflowEnvironment) : base(workflowEnvironment)
        {
        }

        public override void Execute(UploadDocumentModelV1 inputData, UploadDocumentModelStateV1 state)
        {
            state.MainContact.Dto =
                WorkflowEnvironment.CoreContactRepository.Get(state.CompanyId, state.Client.Dto.PrimaryContact.Id);
            state.PermissionContactId = state.MainContact.Id = state.MainContact.Dto.Id;
            // A missing IsClientCenterEnabled value is read as false.
            state.IsClientCenterEnabled = state.MainContact.Dto.IsClientCenterEnabled ?? false;
        }
    }
}
