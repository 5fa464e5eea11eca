/*
 * Finds the client whose code was given in the request and stores its record and id in the shared
 * state. It searches within the CompanyId set by InitializeV1. SearchProjectV1, CreateProjectV1
 * and GetMainContactV1 build on what it stores.
 */
using System.Linq;
using MelvaBex.OnvioClientInterface.Domain.Components;
using MelvaBex.OnvioClientInterface.Domain.Models.UploadDocument;
using MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument.Interfaces;
using MelvaBex.OnvioClientInterface.Exceptions;

namespace MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument
{
    public class SearchClientV1 : BaseActivity<UploadDocumentModelV1, UploadDocumentModelStateV1>, ISearchClientV1
    {
        public SearchClientV1(WorkflowEnvironment workflowEnvironment) : base(workflowEnvironment)
        {
        }

        public override void Execute(UploadDocumentModelV1 inputData, UploadDocumentModelStateV1 state)
        {
            var result = WorkflowEnvironment.CoreClientV3Repository.SearchByClientCodeWithPost(state.CompanyId,
                inputData.ClientCode);
            // When several clients match, only the first one returned is used. When none match,
            // the step throws EntityNotFoundException with the name "Client".
            state.Client.Dto = result.Items.FirstOrDefault();

            if (state.Client.Dto == null)
            {
                throw new EntityNotFoundException(nameof(state.Client));
            }

            state.Client.Id = state.Client.Dto.Id;
        }
    }
}
