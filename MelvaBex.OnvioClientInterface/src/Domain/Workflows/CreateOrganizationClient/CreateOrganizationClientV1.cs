/*
 * Creates or updates an organization client by running a fixed sequence of activities over one
 * input model and one shared, mutable state object. Earlier steps leave values in the state for
 * later ones, such as the company id, record ids and the HTTP operation for each record. The setup
 * steps reset the state, validate the input and look up existing records, switching their
 * operation from POST to PUT. The remaining steps send each record and then register the contact
 * as a user.
 */
using System;
using MelvaBex.OnvioClientInterface.Domain.Components;
using MelvaBex.OnvioClientInterface.Domain.Models.CreateOrganizationClient;
using Unity;
using MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient.Interfaces;


namespace MelvaBex.OnvioClientInterface.Domain.Workflows.CreateOrganizationClient
{
	public class CreateOrganizationClientV1 : BaseActivity<CreateOrganizationClientModelV2, CreateOrganizationClientModelStateV2>, ICreateOrganizationClientV1
	{
        /// <summary>
        /// These step properties are public and settable, but the constructor fills every one and
        /// rejects null, so Execute calls each without a null check.
        /// </summary>
        public ICreateClientV1 CreateClient { get; set; }
        public ICreateMainContactV1 CreateMainContact { get; set; }
        public IPrepareToRecoverInconsistentDataV1 PrepareToRecoverInconsistentData { get; set; }
        public IRegisterClientV1 RegisterClient { get; set; }
        public IValidateInputDataV1 ValidateInputData { get; set; }
        public IInitializeV1 Initialize { get; set; }
        public ICreateNewObjectsIfNeededV1 CreateNewObjectsIfNeeded { get; set; }
        public ICreateNationalIdentityV1 CreateNationalIdentity { get; set; }
        public ICreateRelatedContactV1 CreateRelatedContact { get; set; }
        public ICreateContactRelationshipV3 CreateContactRelationship { get; set; }

        public CreateOrganizationClientV1(
            WorkflowEnvironment workflowEnvironment,
            ICreateClientV1 createClient,
            ICreateMainContactV1 createMainContact,
            IPrepareToRecoverInconsistentDataV1 prepareToRecoverInconsistentData,
            ICreateNewObjectsIfNeededV1 createNewObjectsIfNeeded,
            IRegisterClientV1 registerClient,
            IValidateInputDataV1 validateInputData,
            IInitializeV1 initialize,
            ICreateNationalIdentityV1 createNationalIdentity,
            ICreateRelatedContactV1 createRelatedContact,
            ICreateContactRelationshipV3 createContactRelationship
        ) :
            base(workflowEnvironment)
        {
            // Each dependency is checked before any is stored, so a null one fails construction
            // with ArgumentNullException naming that parameter.
            if (createClient == null) throw new ArgumentNullException("createClient");
            if (createMainContact == null) throw new ArgumentNullException("createMainContact");
            if (prepareToRecoverInconsistentData == null) throw new ArgumentNullException("prepareToRecoverInconsistentData");
            if (createNewObjectsIfNeeded == null) throw new ArgumentNullException("createNewObjectsIfNeeded");
            if (registerClient == null) throw new ArgumentNullException("registerClient");
            if (validateInputData == null) throw new ArgumentNullException("validateInputData");
            if (initialize == null) throw new ArgumentNullException("initialize");
            if (createNationalIdentity == null) throw new ArgumentNullException("createNationalIdentity");
            if (createRelatedContact == null) throw new ArgumentNullException("createRelatedContact");
            if (createContactRelationship == null) throw new ArgumentNullException("createContactRelationship");

            Initialize = initialize;
            CreateClient = createClient;
            CreateMainContact = createMainContact;
            PrepareToRecoverInconsistentData = prepareToRecoverInconsistentData;
            ValidateInputData = validateInputData;
            CreateNewObjectsIfNeeded = createNewObjectsIfNeeded;
            CreateNationalIdentity = createNationalIdentity;
            RegisterClient = registerClient;

            CreateRelatedContact = createRelatedContact;
            CreateContactRelationship = createContactRelationship;
        }

        public override void Execute(CreateOrganizationClientModelV2 inputData, CreateOrganizationClientModelStateV2 state)
		{
			// Initialize must come first, because it creates the four operation records with POST
			// as the default and sets CompanyId, which every later step passes to the
			// repositories.
			Initialize.Execute(inputData, state);
			ValidateInputData.Execute(inputData, state);
			// This step only looks up existing data, and any record it finds switches to PUT, so a
			// repeated call with the same input updates those records instead of posting them
			// again.
			PrepareToRecoverInconsistentData.Execute(inputData, state);
			CreateNewObjectsIfNeeded.Execute(inputData, state);

			CreateMainContact.Execute(inputData, state);
            CreateNationalIdentity.Execute(inputData, state);
            CreateClient.Execute(inputData, state);
            // CreateRelatedContact stores the id the service returns, so it has to come before
            // RegisterClient, which registers that id. There is no exception handling here, so a
            // throw from any step skips every later one.
            CreateRelatedContact.Execute(inputData, state);
            CreateContactRelationship.Execute(inputData, state);
            RegisterClient.Execute(inputData, state);
        }
	}
}
