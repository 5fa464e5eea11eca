namespace MelvaBex.OnvioClientInterface.Domain.Models.UploadDocument
{
    using System.IO;

    /// <summary>
    /// Represents the input for the
    /// workflow used for uploading a document.
    /// </summary>
    public class UploadDocumentModelV1
    {
        /// <summary>
        /// Gets or sets the client code of the client
        /// which the document is being uploaded.
        /// </summary>
        public string ClientCode
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the stream of the source to use
        /// when creating the document.
        /// </summary>
        public Stream SourceStream
        {
            // The stream is only referenced here; this model does not open, rewind or dispose it.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the name of the file being uploaded.
        /// </summary>
        public string SourceFileName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the content type of the content being uploaded.
        /// For example application/pdf or image/png, this parameter is required.
        /// </summary>
        public string SourceContentType
        {
            // Only set and read here; nothing in this class enforces that it is required.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the document
        /// should be overwritten if it already exists.
        /// </summary>
        public bool OverrideIfExists
        {
            // When false, the overwrite described above does not take place.
            get;
            set;
        }
    }
}
