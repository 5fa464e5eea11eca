/*
 * Creates the client's default storage project and puts its id in the shared state. The id
 * returned by the post becomes state.ProjectId, which CreateProjectPermissionsV1 and
 * SearchDocumentV1 then read.
 */
using MelvaBex.OnvioClientInterface.Domain.Components;
using MelvaBex.OnvioClientInterface.Domain.Models.UploadDocument;
using MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument.Interfaces;
using MelvaBex.OnvioClientInterface.Dtos;

namespace MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument
{
    public class CreateProjectV1 : BaseActivity<UploadDocumentModelV1, UploadDocumentModelStateV1>,
        ICreateProjectV1
    {
        public CreateProjectV1(WorkflowEnvironment workflowEnvironment) : base(workflowEnvironment)
        {
        }

        public override void Execute(UploadDocumentModelV1 inputData, UploadDocumentModelStateV1 state)
        {
            // These five values match the filter that SearchProjectV1 searches with. Keep the two
            // in step, or a later search will look for a different project than the one created
            // here.
            var newProject = new ProjectV1Dto
            {
                Name = WorkflowEnvironment.SettingsProvider.DefaultDocumentProjectName,
                ProductType = "DMSClientFolder",
                PrimaryAssociationType = "Client",
                ProcessingYear = 1900,
                PrimaryAssociationId = state.Client.Id
            };

            var createdProject = WorkflowEnvironment.StorageProjectV1Repository.Post(newProject);

            state.ProjectId = createdProject.Data;
        }
    }
}
