/*
 * Base for workflow activities: the constructor stores a required WorkflowEnvironment, and each
 * subclass implements Execute, which receives the input data plus a state object it can update.
 */
namespace MelvaBex.OnvioClientInterface.Domain.Workflows
{
    using MelvaBex.OnvioClientInterface.Domain.Components;

    /// <summary>
    /// Represents the abstract Activity class.
    /// </summary>
    public abstract class BaseActivity<TInputData,TStatus> : IBaseActivity<TInputData, TStatus>
    {
        public WorkflowEnvironment WorkflowEnvironment { get; set; }
        public abstract void Execute(TInputData inputData, TStatus state);

        protected BaseActivity(WorkflowEnvironment workflowEnvironment)
        {
            if (workflowEnvironment == null)
            {
                // A null environment fails here, at construction, rather than later inside
                // Execute.
                throw new System.ArgumentNullException("workflowEnvironment");
            }

            this.WorkflowEnvironment = workflowEnvironment;
        }
    }
}
