namespace MelvaBex.OnvioClientInterface.Domain.Models.UploadDocument
{
    using MelvaBex.CoreServices.Web.Models;

    /// <summary>
    /// Represents the state for the workflow
    /// used for uploading a document .
    /// </summary>
    public class UploadDocumentModelStateV1
    {
        /// <summary>
        /// Gets or sets the id of the project to
        /// associate to the document .
        /// </summary>
        public string ProjectId
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the id of the Company to
        /// associate to the document.
        /// </summary>
        public string CompanyId
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a client.
        /// </summary>
        public OperationData<ClientV3Dto> Client
        {
            // Wraps the client together with the HTTP method to be sent for it.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a main contact.
        /// </summary>
        public OperationData<ContactV7Dto> MainContact
        {
            // Wraps the main contact together with the HTTP method to be sent for it.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the permission contact id.
        /// </summary>
        public string PermissionContactId
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the document exists.
        /// </summary>
        public bool? DocumentExists
        {
            // Nullable, so that not yet known can be told apart from true and false.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the id of the document found with the same name.
        /// </summary>
        public string DocumentId
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the client center is enabled.
        /// </summary>
        public bool IsClientCenterEnabled
        {
            get;
            set;
        }
    }
}
