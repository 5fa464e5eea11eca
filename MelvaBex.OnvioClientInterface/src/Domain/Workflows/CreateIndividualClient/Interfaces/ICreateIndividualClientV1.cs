/*
 * Adds no members; it gives IBaseActivity over the individual-client model and state its own type.
 */
using MelvaBex.OnvioClientInterface.Domain.Models.CreateIndividualClient;

namespace MelvaBex.OnvioClientInterface.Domain.Workflows.CreateIndividualClient.Interfaces
{
	public interface ICreateIndividualClientV1 : IBaseActivity<CreateIndividualClientModelV2, CreateIndividualClientStateV2>
	{
	}
}
