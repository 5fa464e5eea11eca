/*
 * Looks up the client's default document project. It stores the project's id in the state, or null
 * when there is no such project. The upload workflows test that ProjectId, and an empty one makes
 * them run CreateProjectV1. The filter uses the configured default project name and the client id
 * from SearchClientV1.
 */
using System.Collections.Generic;
using System.Linq;
using MelvaBex.OnvioClientInterface.Domain.Components;
using MelvaBex.OnvioClientInterface.Domain.Models.UploadDocument;
using MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument.Interfaces;
using MelvaBex.OnvioClientInterface.Dtos;

namespace MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument
{
    public class SearchProjectV1 : BaseActivity<UploadDocumentModelV1, UploadDocumentModelStateV1>, ISearchProjectV1
    {
        public SearchProjectV1(WorkflowEnvironment workflowEnvironment) : base(workflowEnvironment)
        {
        }

        public override void Execute(UploadDocumentModelV1 inputData, UploadDocumentModelStateV1 state)
        {
            // These five values match the ones CreateProjectV1 posts. If they drift apart, the
            // search looks for a different project than the one that was created.
            var projectFilterCriteriaList = new List<ProjectV1Dto>
            {
                new ProjectV1Dto
                {
                    Name = WorkflowEnvironment.SettingsProvider.DefaultDocumentProjectName,
                    ProductType = "DMSClientFolder",
                    PrimaryAssociationType = "Client",
                    ProcessingYear = 1900,
                    PrimaryAssociationId = state.Client.Id
                }
            };

            var projectExistResult = WorkflowEnvironment.StorageProjectV1Repository.Exists(projectFilterCriteriaList);
            // Only one filter is sent, so the first result entry answers for it.
            var project = projectExistResult.Data.First();

            if (project.Exists)
            {
                state.ProjectId = project.Project.Id;
            }
            else
            {
                state.ProjectId = null;
            }
        }
    }
}
