/*
 * Adds no members of its own; it gives IBaseActivity over the organization-client model and state
 * its own type.
 */
using MelvaBex.OnvioClientInterface.Domain.Models.CreateOrganizationClient;

namespace MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient.Interfaces
{
	public interface IValidateInputDataV1 : IBaseActivity<CreateOrganizationClientModelV2, CreateOrganizationClientModelStateV2>
	{
	}
}
