using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using MelvaBex.OnvioClientInterface.Domain.Components;
using MelvaBex.OnvioClientInterface.Domain.Models.CreateIndividualClient;
using MelvaBex.OnvioClientInterface.Domain.Workflows.CreateIndividualClient.Interfaces;
using MelvaBex.OnvioClientInterface.Exceptions;
using MelvaBex.OnvioClientInterface.Exceptions.ValidationExceptionDetails;

namespace MelvaBex.OnvioClientInterface.Domain.Workflows.CreateIndividualClient
{
	/// <summary>
	/// Search client v1 class.
	/// </summary>
	/// <remarks>
	/// In this activity we need to send a request to obtain the client with a given code because the core does not
	/// allow duplicate codes so we need to know if there is a client with the given code and return error if so,
	/// unless the client should be updated when it exists.
	/// </remarks>
	public class SearchClientV1 : BaseActivity<CreateIndividualClientModelV2, CreateIndividualClientStateV2>, ISearchClientV1
	{
		/// <summary>
		/// Search client v1 constructor.
		/// </summary>
		/// <param name="workflowEnvironment">Workflow environment.</param>
		public SearchClientV1(WorkflowEnvironment workflowEnvironment)
			: base(workflowEnvironment)
		{
		}

		#region IBaseActivity members

		public override void Execute(CreateIndividualClientModelV2 inputData, CreateIndividualClientStateV2 state)
		{
			// Only the first match is used; an empty result leaves Dto null, which later steps
			// treat as "no existing client".
			state.Client.Dto = WorkflowEnvironment.CoreClientV3Repository
				.SearchByClientCodeWithPost(state.CompanyId, inputData.ClientCode).Items.FirstOrDefault();

			// A duplicate code is rejected unless the caller allowed an update, because the core
			// does not accept two clients with one code.
			if (state.Client.Dto != null && !inputData.UpdateClientIfExists)
			{
				throw new ValidationException(new List<ValidationExceptionDetail> { new DuplicatedValueDetail("inputData.ClientCode") });
			}

			if (state.Client.Dto != null)
			{
				// Switching the operation to Put and copying the ids makes later steps update this
				// client and its primary contact instead of creating new ones.
				state.Client.Operation = HttpMethod.Put;
				state.Client.Id = state.Client.Dto.Id;
				state.MainContact.Id = state.Client.Dto.PrimaryContact.Id;
			}
		}

		#endregion
	}
}
