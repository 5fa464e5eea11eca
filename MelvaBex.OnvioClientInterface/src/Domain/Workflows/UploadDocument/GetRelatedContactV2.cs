/*
 * Finds the contact linked to the state's main contact through a relationship side whose SystemId
 * contains "PREFERREDCONTACT", and records that contact's id and client-center flag on the state.
 * Execute reads state.CompanyId and state.MainContact, so both must be set before it runs;
 * inputData is not used.
 */
namespace MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument
{
    using MelvaBex.CoreServices.Web.Models;
    using MelvaBex.CoreServices.Web.Models.Common;
    using MelvaBex.OnvioClientInterface.Domain.Components;
    using MelvaBex.OnvioClientInterface.Domain.Models.UploadDocument;
    using MelvaBex.OnvioClientInterface.Exceptions;
    using System.Linq;

    using Interfaces;

    public class GetRelatedContactV2 : BaseActivity<UploadDocumentModelV1, UploadDocumentModelStateV1>, IGetRelatedContactV2
    {
        public GetRelatedContactV2(WorkflowEnvironment workflowEnvironment) : base(workflowEnvironment)
        {
        }

        public override void Execute(UploadDocumentModelV1 inputData, UploadDocumentModelStateV1 state)
        {
            // Searches the main contact's relationship sides and keeps the first whose SystemId
            // contains the marker; when several match, the order of the results decides.
            var relationshipSide = WorkflowEnvironment
                .CoreContactRelationshipV3Repository
                .SearchContactRelationshipSide(state.CompanyId, state.MainContact.Id)
                .Items
                .Where(p => p.SystemId.Contains("PREFERREDCONTACT"))
                .FirstOrDefault();

            // A missing side throws, whereas a missing relationship below only clears
            // PermissionContactId.
            if (relationshipSide == null)
            {
                throw new EntityNotFoundException("ContactRelationshipSideV1Dto");
            }

            var contactRelationShipExpansion = WorkflowEnvironment
                    .CoreContactRelationshipV3Repository
                    .GetAll(state.CompanyId, state.MainContact.Id)
                    .Items
                    .Where(x => x.RelationshipSide.Id == relationshipSide.Id)
                    .FirstOrDefault();

            if (contactRelationShipExpansion == null)
            {
                // IsClientCenterEnabled keeps its previous value on this path.
                state.PermissionContactId = null;
                return;
            }

            state.PermissionContactId = contactRelationShipExpansion.Contact.Id;
            // A null flag counts as false.
            state.IsClientCenterEnabled = contactRelationShipExpansion.ContactExpanded.IsClientCenterEnabled.HasValue ? contactRelationShipExpansion.ContactExpanded.IsClientCenterEnabled.Value : false;
        }
    }
}
