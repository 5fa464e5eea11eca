/*
 * Finds the main contact's existing preferred-contact relationship, if there is one. When it is
 * found, the relationship is marked for update and the related contact is pointed at the contact
 * on the other side.
 */
using System.Linq;
using System.Net.Http;
using MelvaBex.OnvioClientInterface.Domain.Components;
using MelvaBex.OnvioClientInterface.Exceptions;
using MelvaBex.OnvioClientInterface.Domain.Models.CreateOrganizationClient;
using MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient.Interfaces;
using MelvaBex.OnvioClientInterface.Resources;

namespace MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient
{
    public class GetContactRelationshipV1 : BaseActivity<CreateOrganizationClientModelV2, CreateOrganizationClientModelStateV2>, IGetContactRelationshipV1
    {
        public GetContactRelationshipV1(WorkflowEnvironment workflowEnvironment) : base(workflowEnvironment)
        {
        }

        public override void Execute(CreateOrganizationClientModelV2 inputData, CreateOrganizationClientModelStateV2 state)
        {
            // The side used is the first one whose SystemId contains "PREFERREDCONTACT". Without
            // such a side no relationship can be matched, so the step throws
            // EntityNotFoundException and the workflow stops.
            var relationshipSide = this.WorkflowEnvironment.CoreContactRelationshipV3Repository.SearchContactRelationshipSide(state.CompanyId, state.MainContact.Id).Items.Where(p => p.SystemId.Contains("PREFERREDCONTACT")).FirstOrDefault();
            if (relationshipSide == null)
            {
                throw new EntityNotFoundException("ContactRelationshipSideV1Dto");
            }

            state.ContactRelationship.Dto = this.WorkflowEnvironment.CoreContactRelationshipV3Repository.GetAll(state.CompanyId, state.MainContact.Id).Items.Where(x => x.RelationshipSide.Id == relationshipSide.Id).FirstOrDefault();
            if (state.ContactRelationship.Dto != null)
            {
                state.ContactRelationship.Operation = HttpMethod.Put;
                state.ContactRelationship.Id = state.ContactRelationship.Dto.Id;

                // GetRelatedContactV1 loads the contact with this id next. When no relationship
                // matches, the relationship keeps the POST operation and the related contact id is
                // left unchanged.
                state.RelatedContact.Id = state.ContactRelationship.Dto.Contact.Id;
            }
        }
    }
}
