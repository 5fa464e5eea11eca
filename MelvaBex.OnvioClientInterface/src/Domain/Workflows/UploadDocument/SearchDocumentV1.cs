/*
 * Checks whether a document with the uploaded file's name already exists in the client's project,
 * and records the answer and the document id in the state. It needs ProjectId. The upload
 * workflows read DocumentExists to decide whether DeleteDocumentV0 runs before the file is
 * uploaded.
 */
using System.Collections.Generic;
using MelvaBex.OnvioClientInterface.Domain.Components;
using MelvaBex.OnvioClientInterface.Domain.Models.UploadDocument;
using MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument.Interfaces;
using MelvaBex.OnvioClientInterface.Exceptions;
using MelvaBex.OnvioClientInterface.Exceptions.ValidationExceptionDetails;

namespace MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument
{
    public class SearchDocumentV1 : BaseActivity<UploadDocumentModelV1, UploadDocumentModelStateV1>, ISearchDocumentV1
    {
        public SearchDocumentV1(WorkflowEnvironment workflowEnvironment) : base(workflowEnvironment)
        {
        }

        public override void Execute(UploadDocumentModelV1 inputData, UploadDocumentModelStateV1 state)
        {
            var fileNames = new List<string>
            {
                inputData.SourceFileName
            };
            // Only one name is sent, so the first result entry is the answer for that file.
            var documentsExist = WorkflowEnvironment.StorageDocumentV1Repository.Exists(state.ProjectId, fileNames);

            state.DocumentExists = documentsExist.Data[0].Exists;
            state.DocumentId = documentsExist.Data[0].Id;
            // Unless OverrideIfExists equals false, an existing document is not an error; the
            // caller deletes it and replaces it.
            if (inputData.OverrideIfExists == false)
            {
                if (state.DocumentExists == true)
                {
                    throw new ValidationException(new List<ValidationExceptionDetail>
                    {
                        new DuplicatedValueDetail("sourceFileName")
                    });
                }
            }
        }
    }
}
