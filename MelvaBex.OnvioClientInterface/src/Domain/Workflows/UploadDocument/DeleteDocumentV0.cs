using MelvaBex.OnvioClientInterface.Domain.Components;
using MelvaBex.OnvioClientInterface.Domain.Models.UploadDocument;
using MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument.Interfaces;

namespace MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument
{
    /// <summary>
    /// Deletes the document of the same name that SearchDocument found, so the upload can
    /// replace it.
    /// </summary>
    public class DeleteDocumentV0 : BaseActivity<UploadDocumentModelV1, UploadDocumentModelStateV1>, IDeleteDocumentV0
    {
        public DeleteDocumentV0(WorkflowEnvironment workflowEnvironment) : base(workflowEnvironment)
        {
        }

        public override void Execute(UploadDocumentModelV1 inputData, UploadDocumentModelStateV1 state)
        {
            WorkflowEnvironment.StorageDocumentV1Repository.Delete(state.ProjectId, state.DocumentId);
        }
    }
}
