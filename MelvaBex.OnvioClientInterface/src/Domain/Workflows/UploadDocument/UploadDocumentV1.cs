/*
 * Uploads one document for a client by running a fixed sequence of step objects that all read and
 * write one shared state. It resets the state, validates the input, and finds the client and its
 * default project. When the project is missing, it creates the project and grants a permission on
 * it. It then checks for a document with the same name, deletes it if present, and uploads the
 * file. Contact lookups and permission grants happen only on the path that creates a project.
 */
using System;
using MelvaBex.OnvioClientInterface.Domain.Components;
using MelvaBex.OnvioClientInterface.Domain.Models.UploadDocument;
using MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument.Interfaces;
using MelvaBex.OnvioClientInterface.Exceptions;
using MelvaBex.OnvioClientInterface.Exceptions.ValidationExceptionDetails;

namespace MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument
{
    public class UploadDocumentV1 : BaseActivity<UploadDocumentModelV1, UploadDocumentModelStateV1>,
        IUploadDocumentV1
    {
        /// <summary>
        /// Every step must be non-null. A null step throws ArgumentNullException here, rather than
        /// failing partway through an upload after repository calls have already been made.
        /// </summary>
        public UploadDocumentV1(
            WorkflowEnvironment workflowEnvironment,
            ICreateProjectPermissionsV1 createProjectPermissions,
            ICreateProjectV1 createProject,
            IDeleteDocumentV0 deleteDocument,
            IGetRelatedContactV1 getRelatedContact,
            IInitializeV1 initialize,
            ISearchClientV1 searchClient,
            ISearchDocumentV1 searchDocument,
            ISearchProjectV1 searchProject,
            IUploadFileV1 uploadFile,
            IValidateInputDataV1 validateInputData,
            IGetMainContactV1 getMainContact) : base(workflowEnvironment)
        {
            if (createProjectPermissions == null)
            {
                throw new ArgumentNullException(nameof(createProjectPermissions));
            }

            if (createProject == null)
            {
                throw new ArgumentNullException(nameof(createProject));
            }

            if (deleteDocument == null)
            {
                throw new ArgumentNullException(nameof(deleteDocument));
            }

            if (getRelatedContact == null)
            {
                throw new ArgumentNullException(nameof(getRelatedContact));
            }

            if (initialize == null)
            {
                throw new ArgumentNullException(nameof(initialize));
            }

            if (searchClient == null)
            {
                throw new ArgumentNullException(nameof(searchClient));
            }

            if (searchDocument == null)
            {
                throw new ArgumentNullException(nameof(searchDocument));
            }

            if (searchProject == null)
            {
                throw new ArgumentNullException(nameof(searchProject));
            }

            if (uploadFile == null)
            {
                throw new ArgumentNullException(nameof(uploadFile));
            }

            if (validateInputData == null)
            {
                throw new ArgumentNullException(nameof(validateInputData));
            }

            if (getMainContact == null)
            {
                throw new ArgumentNullException(nameof(getMainContact));
            }

            CreateProjectPermissions = createProjectPermissions;
            CreateProject = createProject;
            DeleteDocument = deleteDocument;
            GetRelatedContact = getRelatedContact;
            Initialize = initialize;
            SearchClient = searchClient;
            SearchDocument = searchDocument;
            SearchProject = searchProject;
            UploadFile = uploadFile;
            ValidateInputData = validateInputData;
            GetMainContact = getMainContact;
        }

        /// <summary>
        /// The step properties have public setters, so a step can be replaced after construction;
        /// the null checks above do not cover such replacements.
        /// </summary>
        public ICreateProjectPermissionsV1 CreateProjectPermissions { get; set; }
        public ICreateProjectV1 CreateProject { get; set; }
        public IDeleteDocumentV0 DeleteDocument { get; set; }
        public IGetRelatedContactV1 GetRelatedContact { get; set; }
        public IInitializeV1 Initialize { get; set; }
        public ISearchClientV1 SearchClient { get; set; }
        public ISearchDocumentV1 SearchDocument { get; set; }
        public ISearchProjectV1 SearchProject { get; set; }
        public IUploadFileV1 UploadFile { get; set; }
        public IValidateInputDataV1 ValidateInputData { get; set; }
        public IGetMainContactV1 GetMainContact { get; set; }

        public override void Execute(UploadDocumentModelV1 inputData, UploadDocumentModelStateV1 state)
        {
            // The order matters. InitializeV1 sets CompanyId for the client search. SearchClientV1
            // sets the client id used to search for and create the project. SearchProjectV1 sets
            // the ProjectId tested next.
            Initialize.Execute(inputData, state);
            ValidateInputData.Execute(inputData, state);
            SearchClient.Execute(inputData, state);
            SearchProject.Execute(inputData, state);

            // A null or empty ProjectId means no default project exists yet. CreateProjectV1 runs
            // before the contact lookups, so if GetMainContactV1 or GetRelatedContactV1 throws,
            // the new project is left with no permission granted.
            if (string.IsNullOrEmpty(state.ProjectId))
            {
                CreateProject.Execute(inputData, state);
                GetMainContact.Execute(inputData, state);
                // Only organization contacts go through GetRelatedContactV1. For any other entity
                // type, the main contact stays the permission holder.
                if (state.MainContact.Dto.EntityType.Id ==
                    WorkflowEnvironment.SettingsProvider.OrganizationContactEntityType)
                {
                    GetRelatedContact.Execute(inputData, state);
                }

                CreateProjectPermissions.Execute(inputData, state);
            }

            // SearchDocumentV1 throws a validation error when the name already exists and
            // overriding is not allowed, so nothing is deleted in that case.
            SearchDocument.Execute(inputData, state);

            // The cast relies on SearchDocumentV1 having assigned DocumentExists after
            // InitializeV1 cleared it to null.
            if ((bool)state.DocumentExists)
            {
                DeleteDocument.Execute(inputData, state);
            }

            UploadFile.Execute(inputData, state);
        }
    }
}
