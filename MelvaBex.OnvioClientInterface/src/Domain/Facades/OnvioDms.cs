/*
 * Works as the entry facade. CreateInstance validates its arguments and builds an
 * AuthenticationProvider from the user name, password callback, settings and token storage. It
 * registers that provider and the settings in a child of the configured Unity container and
 * resolves IOnvioDms from there. Each public method then passes its input to one injected workflow
 * together with a newly created state object, so no workflow state carries over between calls.
 * TryCredentialsByAccountId is the exception: it calls a separate token method instead of Execute.
 */
using System;
using MelvaBex.OnvioClientInterface.Domain.Models.CreateIndividualClient;
using MelvaBex.OnvioClientInterface.Domain.Models.CreateOrganizationClient;
using MelvaBex.OnvioClientInterface.Domain.Models.UploadDocument;
using MelvaBex.OnvioClientInterface.Domain.Workflows.CreateIndividualClient.Interfaces;
using MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient.Interfaces;
using MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument.Interfaces;
using MelvaBex.OnvioClientInterface.Domain.Workflows.TryCredentials.Interfaces;
using MelvaBex.OnvioClientInterface.Interfaces;
using MelvaBex.OnvioClientInterface.Unity;
using Unity;
using MelvaBex.OnvioClientInterface.Domain.Models;

namespace MelvaBex.OnvioClientInterface.Domain.Facades
{
    public class OnvioDms : IOnvioDms
	{
		#region Constructors
		public OnvioDms(
			ICreateIndividualClientV1 createIndividualClientV1,
			ICreateOrganizationClientV1 createOrganizationClientV1,
            IUploadDocumentV2 uploadDocumentV2,
			ITryCredentialsV1 tryCredentialsV1)
		{
			if(createIndividualClientV1 == null)
				throw new ArgumentNullException("createIndividualClientV1");

            if (createOrganizationClientV1 == null)
                throw new ArgumentNullException("createOrganizationClientV1");

            if (uploadDocumentV2 == null)
                throw new ArgumentNullException("uploadDocumentV2");

            if (tryCredentialsV1 == null)
                throw new ArgumentNullException("tryCredentialsV1");

            CreateIndividualClientV1 = createIndividualClientV1;
            CreateOrganizationClientV1 = createOrganizationClientV1;
            UploadDocumentV2 = uploadDocumentV2;
            TryCredentialsV1 = tryCredentialsV1;
        }
		#endregion

		#region Instance Properties
        private ICreateIndividualClientV1 CreateIndividualClientV1 { get; set; }
        private ICreateOrganizationClientV1 CreateOrganizationClientV1 { get; set; }
        private IUploadDocumentV2 UploadDocumentV2 { get; set; }
        private ITryCredentialsV1 TryCredentialsV1 { get; set; }
		#endregion

		#region Public Methods
		public static IOnvioDms CreateInstance(string userName, Func<string> getPassword, ISettingsProvider settingsProvider, ITokenStorage tokenStorage)
		{
			if (settingsProvider == null)
				throw new ArgumentNullException("settingsProvider");

			// The user name and password callback are required only when IsEcosystem is false;
			// otherwise they may be null and are passed on unchanged.
			if (!settingsProvider.IsEcosystem)
			{
				if (string.IsNullOrWhiteSpace(userName))
					throw new ArgumentNullException("userName");

				if (getPassword == null)
					throw new ArgumentNullException("getPassword");
			}

            // Token storage is required in both modes.
            if (tokenStorage == null)
                throw new ArgumentNullException("tokenStorage");
			
			// The password callback is passed on and not invoked here, so no password is read
			// during CreateInstance.
			var authProvider = new AuthenticationProvider(settingsProvider, tokenStorage, userName, getPassword, new HttpWebRequestWrapper());

			// Registrations in a child container do not reach the parent, so separate
			// CreateInstance calls with different users keep separate providers. The child is
			// disposed only after Resolve has returned.
			using (var container = UnityConfig.GetConfiguredContainer().CreateChildContainer())
			{
				container.RegisterInstance<IAuthenticationProvider>(authProvider);
				container.RegisterInstance<ISettingsProvider>(settingsProvider);
				// Resolve builds the facade and its workflows with the two instances registered
				// above available for injection. A registration placed after this line would not
				// affect the returned object.
				return container.Resolve<IOnvioDms>();
			}
		}
		#endregion

        public void CreateIndividualClient(CreateIndividualClientModelV2 inputData)
        {
            CreateIndividualClientV1.Execute(inputData, new CreateIndividualClientStateV2());
        }

        public void CreateOrganizationClient(CreateOrganizationClientModelV2 inputData)
        {
            CreateOrganizationClientV1.Execute(inputData, new CreateOrganizationClientModelStateV2());
        }

        public void UploadDocument(UploadDocumentModelV1 inputData)
        {
            UploadDocumentV2.Execute(inputData, new UploadDocumentModelStateV1());
        }

        public void TryCredentials()
        {
            // A credential check takes no input, so the model and state passed are both empty
            // types.
            TryCredentialsV1.Execute(new ParameterlessModelV1(), new EmptyStateV1());
        }

        public void TryCredentialsByAccountId(string linkedAccountId)
        {
            // Unlike the other methods, this one calls the token method directly, with no model or
            // state object.
            TryCredentialsV1.GetLongTokenByAccountId(linkedAccountId);
        }

    }
}
