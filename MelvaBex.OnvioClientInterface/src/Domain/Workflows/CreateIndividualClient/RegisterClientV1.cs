using MelvaBex.OnvioClientInterface.Domain.Components;
using MelvaBex.OnvioClientInterface.Domain.Models.CreateIndividualClient;
using MelvaBex.OnvioClientInterface.Domain.Workflows.CreateIndividualClient.Interfaces;
using MelvaBex.OnvioClientInterface.Dtos;

namespace MelvaBex.OnvioClientInterface.Domain.Workflows.CreateIndividualClient
{
	/// <summary>
	/// Register client v1 class
	/// </summary>
	/// <remarks>
	/// In this activity we need to register the client email address associated with the main contact id and company id
	/// on the creation of a new client, therefore enabling the ability to log in to the portal based on the
	/// email address provided for the client.
	/// </remarks>
	public class RegisterClientV1 : BaseActivity<CreateIndividualClientModelV2, CreateIndividualClientStateV2>, IRegisterClientV1
	{
		/// <summary>
		/// Register client v1 constructor.
		/// </summary>
		/// <param name="workflowEnvironment">Workflow environment.</param>
		public RegisterClientV1(WorkflowEnvironment workflowEnvironment)
			: base(workflowEnvironment)
		{
		}

		#region IBaseActivity members

		/// <summary>
		/// Uses state.MainContact.Id, so this must run after the main contact exists, whether newly
		/// created or taken from the existing client by SearchClientV1.
		/// </summary>
		public override void Execute(CreateIndividualClientModelV2 inputData, CreateIndividualClientStateV2 state)
		{
			// The e-mail comes from the input, not from the stored contact, so on an update the
			// portal login is registered with the newly supplied address.
			var registrationDto = new UserRegistrationDto
			{
				CompanyId = state.CompanyId,
				ContactId = state.MainContact.Id,
				Email = inputData.ContactEmailAddress
			};
			// Nothing is read back from the post; any failure surfaces only as an exception from
			// the repository.
			WorkflowEnvironment.ProfilesRegistrationV1Repository.Post(registrationDto);
		}

		#endregion
	}
}
