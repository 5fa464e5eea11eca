/*
 * Fills the related contact from the input names and the configured settings, and makes the shared
 * email entry the primary work email with the input address. It then sends the contact with the
 * operation chosen by earlier steps and grants it client access.
 */
using System.Net.Http;
using MelvaBex.OnvioClientInterface.Domain.Components;
using MelvaBex.OnvioClientInterface.Domain.Models.CreateOrganizationClient;
using MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient.Interfaces;
using MelvaBex.OnvioClientInterface.Resources;
using MelvaBex.CoreServices.Web.Models.Common;

namespace MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient
{
    public class CreateRelatedContactV1 : BaseActivity<CreateOrganizationClientModelV2, CreateOrganizationClientModelStateV2>, ICreateRelatedContactV1
    {
        public CreateRelatedContactV1(
            WorkflowEnvironment workflowEnvironment
        ) :
            base(workflowEnvironment)
        {
        }

        public override void Execute(CreateOrganizationClientModelV2 inputData, CreateOrganizationClientModelStateV2 state)
        {
            // This step writes into an existing Dto, so state.RelatedContact.Dto must already be
            // non-null when it runs.
            state.RelatedContact.Dto.CompanyId = state.CompanyId;
            state.RelatedContact.Dto.GivenName =  inputData.ContactFirstName;
            state.RelatedContact.Dto.FamilyName = inputData.ContactLastName;
            // With first name Ann and last name Lee, FullName becomes "Ann Lee" and DisplayAs
            // becomes "Lee, Ann". A null name part is concatenated as an empty string.
            state.RelatedContact.Dto.FullName =  inputData.ContactFirstName + " " + inputData.ContactLastName;
            state.RelatedContact.Dto.DisplayAs = inputData.ContactLastName + ", " + inputData.ContactFirstName;
            state.RelatedContact.Dto.Lang = WorkflowEnvironment.SettingsProvider.Language;
            state.RelatedContact.Dto.PreferredLocale = WorkflowEnvironment.SettingsProvider.Language;
            state.RelatedContact.Dto.DisplayAsFormat = new NamedReferenceDto {Id = WorkflowEnvironment.SettingsProvider.IndividualContactDisplayAsFormat};
            state.RelatedContact.Dto.EntityType = new NamedReferenceDto { Id = WorkflowEnvironment.SettingsProvider.IndividualContactEntityType };
            state.RelatedContact.Dto.IsClientCenterEnabled = true;
            state.RelatedContact.Dto.IsConfidential = false;

            // ContactEmail is the primary email GetRelatedContactV1 found, or else the one
            // CreateNewObjectsIfNeededV1 added, so it is set by the time this runs.
            state.ContactEmail.EmailAddress = inputData.ContactEmailAddress;
            state.ContactEmail.IsPrimary = true;
            state.ContactEmail.EmailType = new NamedReferenceDto { Id = "WORK" };

            // Send uses the record's Operation: POST from InitializeV1, or PUT once an existing
            // relationship was found. The response replaces the Dto, and copying its Id back is
            // what lets RegisterClientV1 register this contact.
            state.RelatedContact.Dto = WorkflowEnvironment.CoreContactRepository.Send(state.RelatedContact.Operation, state.CompanyId, state.RelatedContact.Id, state.RelatedContact.Dto);
            state.RelatedContact.Id = state.RelatedContact.Dto.Id;

            WorkflowEnvironment.CoreContactRepository.ClientAccessPut(state.CompanyId, state.RelatedContact.Id );
        }
    }
}
