/*
 * Adds no members beyond IBaseActivity over the upload-document model and state.
 */
using MelvaBex.OnvioClientInterface.Domain.Models.UploadDocument;

namespace MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument.Interfaces
{
	public interface ISearchProjectV1 : IBaseActivity<UploadDocumentModelV1, UploadDocumentModelStateV1>
	{
	}
}
