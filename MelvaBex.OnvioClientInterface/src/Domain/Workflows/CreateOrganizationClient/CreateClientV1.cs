/*
 * Fills the client DTO prepared earlier in the workflow state from the input code and name, the
 * configured language and the main contact's id. It then sends the DTO to the client repository
 * and keeps the id the repository returns.
 */
using MelvaBex.CoreServices.Web.Models.Common;
using MelvaBex.OnvioClientInterface.Domain.Components;
using MelvaBex.OnvioClientInterface.Domain.Constants;
using MelvaBex.OnvioClientInterface.Domain.Models.CreateOrganizationClient;
using MelvaBex.OnvioClientInterface.Domain.RetryPolicies;
using MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient.Interfaces;


namespace MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient
{
    public class CreateClientV1 : BaseActivity<CreateOrganizationClientModelV2, CreateOrganizationClientModelStateV2>, ICreateClientV1
    {
        /// <summary>
        /// Creates Client information.
        /// </summary>
        public CreateClientV1(WorkflowEnvironment workflowEnvironment) : base(workflowEnvironment) { }
        public override void Execute(CreateOrganizationClientModelV2 inputData, CreateOrganizationClientModelStateV2 state)
        {
            state.Client.Dto.CompanyId = state.CompanyId;
            state.Client.Dto.Code = inputData.ClientCode;
            state.Client.Dto.Name = inputData.ClientName;
            state.Client.Dto.Lang = WorkflowEnvironment.SettingsProvider.Language;
            // Expects state.MainContact.Id to be set already, as CreateMainContactV1 does after
            // its own Send.
            state.Client.Dto.PrimaryContact = new NamedReferenceDto() { Id = state.MainContact.Id };
            state.Client.Dto.NameFormat = new NamedReferenceDto() { Id = "FULLNAME" };
            // The returned DTO replaces the local one and its Id is copied back, so later steps
            // see the id the repository holds rather than the one sent.
            state.Client.Dto = WorkflowEnvironment.CoreClientV3Repository.Send(state.Client.Operation, state.CompanyId, state.Client.Id, state.Client.Dto);
            state.Client.Id = state.Client.Dto.Id;
        }
    }
}
