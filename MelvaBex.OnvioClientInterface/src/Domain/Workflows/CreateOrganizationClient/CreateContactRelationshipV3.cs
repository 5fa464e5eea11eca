/*
 * Links the related contact to the main contact through a relationship whose side is looked up on
 * the repository, then sends that relationship and keeps the id it gets back. If no
 * preferred-contact side is found, the step throws before anything is sent.
 */
using MelvaBex.CoreServices.Web.Models.Common;
using MelvaBex.OnvioClientInterface.Domain.Components;
using MelvaBex.OnvioClientInterface.Domain.Constants;
using MelvaBex.OnvioClientInterface.Domain.Models.CreateOrganizationClient;
using MelvaBex.OnvioClientInterface.Domain.RetryPolicies;
using MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient.Interfaces;
using MelvaBex.OnvioClientInterface.Exceptions;
using System;
using System.Linq;


namespace MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient
{
    public class CreateContactRelationshipV3 : BaseActivity<CreateOrganizationClientModelV2, CreateOrganizationClientModelStateV2>, ICreateContactRelationshipV3
    {

        /// <summary>
        /// Creates Contact Relationship information.
        /// </summary>
        public CreateContactRelationshipV3(WorkflowEnvironment workflowEnvironment) : base(workflowEnvironment) { }

        public override void Execute(CreateOrganizationClientModelV2 inputData, CreateOrganizationClientModelStateV2 state)
        {
            // Takes the first side of the main contact whose SystemId contains the text
            // PREFERREDCONTACT; Contains is a case-sensitive substring test, so a longer SystemId
            // holding that text also matches.
            var contactRelationshipSideV1Dto = WorkflowEnvironment.CoreContactRelationshipV3Repository.SearchContactRelationshipSide(state.CompanyId, state.MainContact.Id).Items.Where(p => p.SystemId.Contains("PREFERREDCONTACT")).FirstOrDefault();

            if (contactRelationshipSideV1Dto == null)
            {
                throw new EntityNotFoundException("ContactRelationshipSideV1Dto");
            }

            state.ContactRelationship.Dto.Contact = new NamedReferenceDto() { Id = state.RelatedContact.Id };
            state.ContactRelationship.Dto.RelationshipSide = new NamedReferenceDto() { Id = contactRelationshipSideV1Dto.Id };
            // The relationship is sent under the main contact's id, so both state.MainContact.Id
            // and state.RelatedContact.Id must already be set.
            state.ContactRelationship.Dto = WorkflowEnvironment.CoreContactRelationshipV3Repository.Send(state.ContactRelationship.Operation, state.CompanyId, state.MainContact.Id, state.ContactRelationship.Id, state.ContactRelationship.Dto);
            state.ContactRelationship.Id = state.ContactRelationship.Dto.Id;
        }
    }
}
