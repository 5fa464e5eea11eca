/*
 * Looks for the main contact's preferred related contact and, when one is linked, makes that
 * contact the permission holder instead. It first finds the relationship side, then scans the main
 * contact's relationships for one that uses that side. It needs MainContact.Id from
 * GetMainContactV1.
 */
using System.Linq;
using MelvaBex.OnvioClientInterface.Domain.Components;
using MelvaBex.OnvioClientInterface.Domain.Models.UploadDocument;
using MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument.Interfaces;
using MelvaBex.OnvioClientInterface.Exceptions;

namespace MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument
{
    public class GetRelatedContactV1 : BaseActivity<UploadDocumentModelV1, UploadDocumentModelStateV1>,
        IGetRelatedContactV1
    {
        public GetRelatedContactV1(WorkflowEnvironment workflowEnvironment) : base(workflowEnvironment)
        {
        }

        public override void Execute(UploadDocumentModelV1 inputData, UploadDocumentModelStateV1 state)
        {
            // Contains is a substring match on SystemId, and only the first matching side is used.
            var relationshipSide = WorkflowEnvironment.CoreContactRelationshipV3Repository
                .SearchContactRelationshipSide(state.CompanyId, state.MainContact.Id).Items
                .Where(p => p.SystemId.Contains("PREFERREDCONTACT"))
                .FirstOrDefault();

            // With no such side the step throws EntityNotFoundException, so the upload stops
            // before any permission is granted.
            if (relationshipSide == null)
            {
                throw new EntityNotFoundException("ContactRelationshipSideV1Dto");
            }

            // If the side exists but no relationship uses it, the main contact set by
            // GetMainContactV1 stays the permission holder.
            var contactRelationship =
                WorkflowEnvironment.CoreContactRelationshipV3Repository.GetAll(state.CompanyId, state.MainContact.Id)
                    .Items
                    .Where(x => x.RelationshipSide.Id == relationshipSide.Id)
                    .FirstOrDefault();

            if (contactRelationship != null)
                state.PermissionContactId = contactRelationship.Contact.Id;
        }
    }
}
