/*
 * Uploads a document like UploadDocumentV1, but resolves and checks the permission contact before
 * any project is created. After the client and project lookups, it loads the main contact. For
 * contacts that are not individuals, it asks the related-contact step for a permission holder. It
 * then requires client center access. It creates the project and its permission only when no
 * project exists, replaces any document with the same name, and uploads the file.
 */
using System;
using System.Collections.Generic;
using MelvaBex.OnvioClientInterface.Domain.Components;
using MelvaBex.OnvioClientInterface.Domain.Models.UploadDocument;
using MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument.Interfaces;
using MelvaBex.OnvioClientInterface.Exceptions;
using MelvaBex.OnvioClientInterface.Exceptions.ValidationExceptionDetails;

namespace MelvaBex.OnvioClientInterface.Domain.Workflows.UploadDocument
{
    public class UploadDocumentV2 : BaseActivity<UploadDocumentModelV1, UploadDocumentModelStateV1>,
        IUploadDocumentV2
    {
        /// <summary>
        /// Takes the same dependencies as UploadDocumentV1, except that the related-contact step is
        /// an IGetRelatedContactV2. A null dependency throws ArgumentNullException.
        /// </summary>
        public UploadDocumentV2(
            WorkflowEnvironment workflowEnvironment,
            ICreateProjectPermissionsV1 createProjectPermissions,
            ICreateProjectV1 createProject,
            IDeleteDocumentV0 deleteDocument,
            IGetRelatedContactV2 getRelatedContact,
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

        public ICreateProjectPermissionsV1 CreateProjectPermissions { get; set; }
        public ICreateProjectV1 CreateProject { get; set; }
        public IDeleteDocumentV0 DeleteDocument { get; set; }
        public IGetRelatedContactV2 GetRelatedContact { get; set; }
        public IInitializeV1 Initialize { get; set; }
        public ISearchClientV1 SearchClient { get; set; }
        public ISearchDocumentV1 SearchDocument { get; set; }
        public ISearchProjectV1 SearchProject { get; set; }
        public IUploadFileV1 UploadFile { get; set; }
        public IValidateInputDataV1 ValidateInputData { get; set; }
        public IGetMainContactV1 GetMainContact { get; set; }

        public override void Execute(UploadDocumentModelV1 inputData, UploadDocumentModelStateV1 state)
        {
            // CompanyId, the client and ProjectId must all be in the state before GetMainContactV1
            // runs, because it reads the client's primary contact and sets the default
            // PermissionContactId.
            Initialize.Execute(inputData, state);
            ValidateInputData.Execute(inputData, state);
            SearchClient.Execute(inputData, state);
            SearchProject.Execute(inputData, state);
            // Unlike UploadDocumentV1, this workflow loads the main contact on every run, so the
            // checks below apply even when the project already exists.
            GetMainContact.Execute(inputData, state);

            // Unlike UploadDocumentV1, a contact whose type matches neither configured value also
            // takes this path, because only the individual type skips it.
            if (state.MainContact.Dto.EntityType.Id != WorkflowEnvironment.SettingsProvider.IndividualContactEntityType)
            {
                GetRelatedContact.Execute(inputData, state);
                // GetMainContactV1 has already set PermissionContactId, so this throws only when
                // the related-contact step leaves it null. The upload then stops before any
                // project is created.
                if (state.PermissionContactId == null)
                {
                    throw new EntityNotFoundException("PreferredContact");
                }
            }

            // A contact whose client center flag was missing or false fails validation here,
            // before anything is created or deleted.
            if (!state.IsClientCenterEnabled)
            {
                throw new ValidationException(new List<ValidationExceptionDetail>
                {
                    new EmptyValueDetail("isClientCenterEnabled")
                });
            }

            // A permission is granted only to a newly created project; an existing project is used
            // as found.
            if (string.IsNullOrEmpty(state.ProjectId))
            {
                CreateProject.Execute(inputData, state);
                // For individual contacts this holds the main contact's id.
                if (state.PermissionContactId != null)
                {
                    CreateProjectPermissions.Execute(inputData, state);
                }
            }

            SearchDocument.Execute(inputData, state);

            // SearchDocumentV1 has already thrown if the name exists and overriding is off.
            // Otherwise an existing document is deleted before the upload.
            if ((bool)state.DocumentExists)
            {
                DeleteDocument.Execute(inputData, state);
            }

            UploadFile.Execute(inputData, state);
        }
    }
}
