/*
 * Wraps an authentication provider as a workflow activity whose run asks the provider for a long
 * token. Its input and state carry nothing and are not read.
 */
using MelvaBex.OnvioClientInterface.Domain.Components;
using MelvaBex.OnvioClientInterface.Domain.Constants;
using MelvaBex.OnvioClientInterface.Domain.Models;
using MelvaBex.OnvioClientInterface.Domain.RetryPolicies;
using MelvaBex.OnvioClientInterface.Domain.Workflows.TryCredentials.Interfaces;
using MelvaBex.OnvioClientInterface.Interfaces;
using System;

namespace MelvaBex.OnvioClientInterface.Domain.Workflows.TryCredentials
{
    public class TryCredentialsV1 : BaseActivity<ParameterlessModelV1, EmptyStateV1>, ITryCredentialsV1
    {
        /// <summary>
        /// Handles Authentication when calling an Activity.
        /// </summary>
        public TryCredentialsV1(WorkflowEnvironment workflowEnvironment, IAuthenticationProvider authenticationProvider)
            : base(workflowEnvironment)
        {
            // A null provider is rejected at construction, so Execute and GetLongTokenByAccountId
            // can call it without a check.
            if (authenticationProvider == null)
            {
                throw new ArgumentNullException(nameof(authenticationProvider));
            }

            AuthenticationProvider = authenticationProvider;
        }
        /// <summary>
        /// Gets or sets the authentication provider.
        /// </summary>
        public IAuthenticationProvider AuthenticationProvider { get; set; }

        public override void Execute(ParameterlessModelV1 inputData, EmptyStateV1 state)
        {
            AuthenticationProvider.GetLongToken();
        }

        /// <summary>
        /// Separate from Execute, this requests a long token for the given linked account id by
        /// passing the id straight to the provider.
        /// </summary>
        public void GetLongTokenByAccountId(string linkedAccountId)
        {
            AuthenticationProvider.GetLongTokenByAccountId(linkedAccountId);
        }
    }
}
