/*
 * Uploads the input stream, under its file name and content type, to the project whose id is held
 * in state, through the storage document repository.
 */
using MelvaBex.CoreServices.Web.Models;
using MelvaBex.OnvioClientInterface.Domain.Components;
using MelvaBex.OnvioClientInterface.Domain.Constants;
using MelvaBex.OnvioClientInterface.Domain.Models.UploadDocument;
using MelvaBex.OnvioClientInterface.Domain.RetryPolicies;
using MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument.Interfaces;


namespace MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument
{
    public class UploadFileV1 : BaseActivity<UploadDocumentModelV1, UploadDocumentModelStateV1>, IUploadFileV1
    {
        /// <summary>
        /// Uploads a file.
        /// </summary>
        public UploadFileV1(WorkflowEnvironment workflowEnvironment) : base(workflowEnvironment) { }

        public override void Execute(UploadDocumentModelV1 inputData, UploadDocumentModelStateV1 state)
        {
            // The stream, file name and content type are the fields ValidateInputDataV1 checks;
            // state.ProjectId is not checked there.
            WorkflowEnvironment.StorageDocumentV1Repository.Upload(state.ProjectId, inputData.SourceStream, inputData.SourceFileName, inputData.SourceContentType);
        }

    }
}
