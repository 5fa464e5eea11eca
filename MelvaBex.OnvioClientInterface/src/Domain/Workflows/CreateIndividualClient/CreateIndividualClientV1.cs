/*
 * Runs the individual-client creation as a fixed chain of activities that share one state object,
 * each reading what earlier ones left in it. The constructor rejects any missing activity at once,
 * so a wiring error shows up when the object is built rather than halfway through a run after some
 * records were already sent. The activities are kept in settable properties, so each can be
 * swapped for another implementation of its interface.
 */
using System;
using MelvaBex.OnvioClientInterface.Domain.Components;
using MelvaBex.OnvioClientInterface.Domain.Models.CreateIndividualClient;
using MelvaBex.OnvioClientInterface.Domain.Workflows.CreateIndividualClient.Interfaces;

namespace MelvaBex.OnvioClientInterface.Domain.Workflows.CreateIndividualClient
{
    public class CreateIndividualClientV1 : BaseActivity<CreateIndividualClientModelV2, CreateIndividualClientStateV2>, ICreateIndividualClientV1
    {
        public CreateIndividualClientV1(
            WorkflowEnvironment workflowEnvironment,
            ICreateClientV1 createClient,
            ICreateMainContactV1 createMainContact,
            IPrepareToRecoverInconsistentDataV1 prepareToRecoverInconsistentData,
            ICreateNewObjectsIfNeededV1 createNewObjectsIfNeeded,
            IRegisterClientV1 registerClient,
            IValidateInputDataV1 validateInputData,
            IInitializeV1 initialize,
            ICreateNationalIdentityV1 createNationalIdentity)
            : base(workflowEnvironment)
        {
            // Each check names its parameter, so the exception tells which activity was not
            // supplied.
            if (createClient == null) throw new ArgumentNullException("createClient");
            if (createMainContact == null) throw new ArgumentNullException("createMainContact");
            if (prepareToRecoverInconsistentData == null) throw new ArgumentNullException("prepareToRecoverInconsistentData");
            if (createNewObjectsIfNeeded == null) throw new ArgumentNullException("createNewObjectsIfNeeded");
            if (registerClient == null) throw new ArgumentNullException("registerClient");
            if (validateInputData == null) throw new ArgumentNullException("validateInputData");
            if (initialize == null) throw new ArgumentNullException("initialize");
            if (createNationalIdentity == null) throw new ArgumentNullException("createNationalIdentity");

            CreateClient = createClient;
            CreateMainContact = createMainContact;
            PrepareToRecoverInconsistentData = prepareToRecoverInconsistentData;
            RegisterClient = registerClient;
            ValidateInputData = validateInputData;
            Initialize = initialize;
            CreateNewObjectsIfNeeded = createNewObjectsIfNeeded;
            CreateNationalIdentity = createNationalIdentity;
        }

        public ICreateClientV1 CreateClient { get; set; }
        public ICreateMainContactV1 CreateMainContact { get; set; }
        public IPrepareToRecoverInconsistentDataV1 PrepareToRecoverInconsistentData { get; set; }
        public IRegisterClientV1 RegisterClient { get; set; }
        public IValidateInputDataV1 ValidateInputData { get; set; }
        public IInitializeV1 Initialize { get; set; }
        public ICreateNewObjectsIfNeededV1 CreateNewObjectsIfNeeded { get; set; }
        public ICreateNationalIdentityV1 CreateNationalIdentity { get; set; }

        /// <summary>
        /// Order matters: Initialize resets the state and sets the company id that later calls use;
        /// the placeholder objects must exist before the contact is filled, since Initialize left
        /// them null; the contact must be saved before the identity and client steps because both
        /// use its Id. No step catches exceptions here, so a failure stops the chain and nothing
        /// here undoes earlier sends.
        /// </summary>
        public override void Execute(CreateIndividualClientModelV2 inputData, CreateIndividualClientStateV2 state)
        {
            Initialize.Execute(inputData, state);
            ValidateInputData.Execute(inputData, state);
            PrepareToRecoverInconsistentData.Execute(inputData, state);
            CreateNewObjectsIfNeeded.Execute(inputData, state);
            CreateMainContact.Execute(inputData, state);
            CreateNationalIdentity.Execute(inputData, state);
            CreateClient.Execute(inputData, state);
            RegisterClient.Execute(inputData, state);
        }
    }
}
