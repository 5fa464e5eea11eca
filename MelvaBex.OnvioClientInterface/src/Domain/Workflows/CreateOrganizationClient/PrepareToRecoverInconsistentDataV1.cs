/*
 * Looks up records that an earlier, partly completed run may have left on the service, so the
 * create steps update them instead of adding duplicates. Each lookup runs only when the one before
 * it found something: the client first, then the main contact, then the national identities and
 * the relationship, then the related contact. Each lookup records what it finds in the shared
 * state and switches the matching operation to PUT.
 */
using System;
using MelvaBex.OnvioClientInterface.Domain.Components;
using MelvaBex.OnvioClientInterface.Domain.Models.CreateOrganizationClient;
using Unity;
using MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient.Interfaces;

namespace MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient
{
    public class PrepareToRecoverInconsistentDataV1 : BaseActivity<CreateOrganizationClientModelV2, CreateOrganizationClientModelStateV2>, IPrepareToRecoverInconsistentDataV1
    {
        private ISearchClientV1 SearchClient { get; set; }
        private IGetMainContactV1 GetMainContact { get; set; }
        private IGetNationalIdentityV1 GetNationalIdentity { get; set; }
        private IGetRelatedContactV1   GetRelatedContact { get; set; }
        private IGetContactRelationshipV1 GetContactRelationship { get; set; }

        public PrepareToRecoverInconsistentDataV1(
                WorkflowEnvironment workflowEnvironment,
                    ISearchClientV1 searchClient,
                    IGetMainContactV1 getMainContact,
                    IGetNationalIdentityV1 getNationalIdentity,
                    IGetRelatedContactV1 getRelatedContact,
                    IGetContactRelationshipV1 getContactRelationship) :
                base(workflowEnvironment)
        {
            if (searchClient == null) throw new ArgumentNullException("searchClient");
            if (getMainContact      == null) throw new ArgumentNullException("getMainContact");
            if (getNationalIdentity == null) throw new ArgumentNullException("getNationalIdentity");
            if (getRelatedContact   == null) throw new ArgumentNullException("getRelatedContact");
            if (getContactRelationship == null) throw new ArgumentNullException("getContactRelationship");

            SearchClient    = searchClient;
            GetMainContact  = getMainContact;
            GetNationalIdentity   = getNationalIdentity;
            GetRelatedContact   = getRelatedContact;
            GetContactRelationship = getContactRelationship;
        }

        public override void Execute(CreateOrganizationClientModelV2 inputData, CreateOrganizationClientModelStateV2 state)
        {
            SearchClient.Execute(inputData, state);
            // A null state.Client.Dto after the search stops all further lookups, and every record
            // keeps the POST operation that InitializeV1 set.
            if (state.Client.Dto != null)
            {
                GetMainContact.Execute(inputData, state);
                if (state.MainContact.Dto != null)
                {
                    GetNationalIdentity.Execute(inputData, state);
                    // GetContactRelationship must run before GetRelatedContact, because it
                    // supplies state.RelatedContact.Id. It also throws when the service has no
                    // preferred-contact relationship side.
                    GetContactRelationship.Execute(inputData, state);
                    if (state.ContactRelationship.Dto != null)
                    {
                        // This is reached only when a relationship was found, so the related
                        // contact id is known by now.
                        GetRelatedContact.Execute(inputData, state);
                    }
                }
            }
        }
    }
}
