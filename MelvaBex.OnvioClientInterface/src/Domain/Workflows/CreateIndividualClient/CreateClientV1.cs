/*
 * Fills the client DTO from the input and the already saved main contact, then sends it through
 * the client repository and keeps the returned DTO and its Id in the shared state.
 */
using MelvaBex.CoreServices.Web.Models;
using MelvaBex.CoreServices.Web.Models.Common;
using MelvaBex.OnvioClientInterface.Domain.Components;
using MelvaBex.OnvioClientInterface.Domain.Models.CreateIndividualClient;
using MelvaBex.OnvioClientInterface.Domain.Workflows.CreateIndividualClient.Interfaces;

namespace MelvaBex.OnvioClientInterface.Domain.Workflows.CreateIndividualClient
{
    public class CreateClientV1 : BaseActivity<CreateIndividualClientModelV2, CreateIndividualClientStateV2>, ICreateClientV1 
    {
        public CreateClientV1(WorkflowEnvironment workflowEnvironment)
            : base(workflowEnvironment)
        {
        }

        public override void Execute(CreateIndividualClientModelV2 inputData, CreateIndividualClientStateV2 state)
        {
            state.Client.Dto.CompanyId = state.CompanyId;
            state.Client.Dto.Code = inputData.ClientCode;
            // Client name is last name, comma, first name; "Ann" and "Lee" give "Lee, Ann".
            state.Client.Dto.Name = inputData.ContactLastName + ", " + inputData.ContactFirstName;
            state.Client.Dto.Lang = WorkflowEnvironment.SettingsProvider.Language;
            // Links the client to the contact saved by the earlier step, so this must run after
            // the main contact has its Id.
            state.Client.Dto.PrimaryContact = new NamedReferenceDto { Id = state.MainContact.Id };
            state.Client.Dto.NameFormat = new NamedReferenceDto {Id = "FAMILYGIVENWITHSPOUSE"};
            // Operation decides between create and update; the DTO the repository returns replaces
            // the local one, so later steps see the stored values.
            state.Client.Dto = WorkflowEnvironment.CoreClientV3Repository.Send(state.Client.Operation, state.CompanyId, state.Client.Id, state.Client.Dto);
            state.Client.Id = state.Client.Dto.Id;
        }
    }
}
