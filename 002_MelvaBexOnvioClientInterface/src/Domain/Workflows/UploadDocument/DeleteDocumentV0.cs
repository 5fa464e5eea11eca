using MelvaBex.OnvioClientInterface.Domain.Components;
using MelvaBex.OnvioClientInterface.Domain.Models.UploadDocument;
using MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument.Interfaces;

namespace MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument
{
    /// <summary>
    /// Declares no Execute of its own, so running it depends entirely on what BaseActivity
    /// provides.
    /// </summary>
    public class DeleteDocumentV0 : BaseActivity<UploadDocumentModelV1, UploadDocumentModelStateV1>, IDeleteDocumentV0
    {
        public DeleteDocumentV0(WorkflowEnvironment workflowEnvironment) : base(workflowEnvironment)
        {
        }
    }
}
