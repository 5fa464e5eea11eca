/*
 * Defines the public entry points: creating an individual or organization client, uploading a
 * document, and checking credentials either for the configured user or for a given linked account
 * id.
 */
using MelvaBex.OnvioClientInterface.Domain.Models.CreateIndividualClient;
using MelvaBex.OnvioClientInterface.Domain.Models.CreateOrganizationClient;
using MelvaBex.OnvioClientInterface.Domain.Models.UploadDocument;

namespace MelvaBex.OnvioClientInterface.Domain.Facades
{
    public interface IOnvioDms
    {
		void CreateIndividualClient(CreateIndividualClientModelV2 inputData);
        void CreateOrganizationClient(CreateOrganizationClientModelV2 inputData);
        void UploadDocument(UploadDocumentModelV1 inputData);
		void TryCredentials();
		void TryCredentialsByAccountId(string linkedAccountId);
	}
}
