/*
 * Grants one contact access to the client's storage project by sending a single permission record
 * to the project permissions repository. It reads ProjectId, which SearchProjectV1 or
 * CreateProjectV1 sets, and PermissionContactId, which GetMainContactV1 sets and
 * GetRelatedContactV1 may replace. It must therefore run after those steps.
 */
using MelvaBex.OnvioClientInterface.Domain.Components;
using MelvaBex.OnvioClientInterface.Domain.Models.UploadDocument;
using MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument.Interfaces;
using MelvaBex.OnvioClientInterface.Dtos;

namespace MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument
{
    public class CreateProjectPermissionsV1 : BaseActivity<UploadDocumentModelV1, UploadDocumentModelStateV1>,
        ICreateProjectPermissionsV1
    {
        public CreateProjectPermissionsV1(WorkflowEnvironment workflowEnvironment) : base(workflowEnvironment)
        {
        }

        public override void Execute(UploadDocumentModelV1 inputData, UploadDocumentModelStateV1 state)
        {
            var permissionsDto = new AddPermissionsCriteriaV1Dto
            {
                MemberId = state.PermissionContactId,
                MemberType = "User",
                Role = "Contributor",
                CascadePermissions = true,
                Notify = true
            };

            WorkflowEnvironment.StorageProjectsPermissionsV1Repository.Put(state.ProjectId, permissionsDto);
        }
    }
}
