using System;
using MelvaBex.OnvioClientInterface.Domain.Components;
using MelvaBex.OnvioClientInterface.Domain.Models.CreateIndividualClient;
using MelvaBex.OnvioClientInterface.Domain.Workflows.CreateIndividualClient.Interfaces;

namespace MelvaBex.OnvioClientInterface.Domain.Workflows.CreateIndividualClient
{
	/// <summary>
	/// Prepare to recover inconsistent data v1 class.
	/// </summary>
	/// <remarks>
	/// In this activity we search the client with the given code. If the client exists we obtain its main contact,
	/// and if the main contact exists we obtain its national identity.
	/// </remarks>
	public class PrepareToRecoverInconsistentDataV1 : BaseActivity<CreateIndividualClientModelV2, CreateIndividualClientStateV2>, IPrepareToRecoverInconsistentDataV1
	{
		/// <summary>
		/// Prepare to recover inconsistent data v1 constructor.
		/// </summary>
		/// <param name="workflowEnvironment">Workflow environment.</param>
		public PrepareToRecoverInconsistentDataV1(WorkflowEnvironment workflowEnvironment, ISearchClientV1 searchClient,
			IGetMainContactV1 getMainContact, IGetNationalIdentityV1 getNationalIdentity)
			: base(workflowEnvironment)
		{
			// Each dependency is checked here so a missing registration fails when the activity is
			// built rather than partway through Execute.
			if (searchClient == null) throw new ArgumentNullException("searchClient");
			if (getMainContact == null) throw new ArgumentNullException("getMainContact");
			if (getNationalIdentity == null) throw new ArgumentNullException("getNationalIdentity");

			SearchClient = searchClient;
			GetMainContact = getMainContact;
			GetNationalIdentity = getNationalIdentity;
		}

		#region Properties

		private ISearchClientV1 SearchClient { get; set; }
		private IGetMainContactV1 GetMainContact { get; set; }
		private IGetNationalIdentityV1 GetNationalIdentity { get; set; }

		#endregion

		#region IBaseActivity members

		/// <summary>
		/// The three steps share one state object and must run in this order, since each reads what
		/// the previous one wrote.
		/// </summary>
		public override void Execute(CreateIndividualClientModelV2 inputData, CreateIndividualClientStateV2 state)
		{
			SearchClient.Execute(inputData, state);

			// No client means nothing to recover, so the contact and identity lookups are skipped;
			// a duplicate code without update permission has already thrown inside SearchClient.
			if (state.Client.Dto != null)
			{
				GetMainContact.Execute(inputData, state);

				// The national identity is fetched only when a main contact was found, as it is
				// looked up through that contact.
				if (state.MainContact.Dto != null)
				{
					GetNationalIdentity.Execute(inputData, state);
				}
			}
		}

		#endregion
	}
}
