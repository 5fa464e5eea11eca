/*
 * Common shape of a workflow step: an environment property plus Execute, which takes the input
 * data and a state object.
 */
using MelvaBex.OnvioClientInterface.Domain.Components;

namespace MelvaBex.OnvioClientInterface.Domain.Workflows
{
	public interface IBaseActivity<TInputData, TStatus>
	{
		WorkflowEnvironment WorkflowEnvironment { get; set; }

		void Execute(TInputData inputData, TStatus state);

	}
}
