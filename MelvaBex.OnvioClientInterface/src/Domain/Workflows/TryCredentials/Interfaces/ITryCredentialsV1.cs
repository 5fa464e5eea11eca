/*
 * Credential-check activity that takes no input, plus a separate call that takes a linked account
 * id.
 */
using MelvaBex.OnvioClientInterface.Domain.Models;

namespace MelvaBex.OnvioClientInterface.Domain.Workflows.TryCredentials.Interfaces
{
	public interface ITryCredentialsV1 : IBaseActivity<ParameterlessModelV1, EmptyStateV1>
	{
		void GetLongTokenByAccountId(string linkedAccountId);
	}
}
