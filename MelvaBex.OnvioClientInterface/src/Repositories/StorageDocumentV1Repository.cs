/*
 * Handles documents stored under a project in the Onvio storage service. Exists POSTs a list of
 * file names and reads back a DocumentExistsV1Dto. Upload sends a raw stream with its name and
 * content type through a separate, non-generic overload of CallWebApiAndAuthenticateIfNecessary.
 * Delete issues a bodiless DELETE. Each method requires a non-empty project id, which fills the
 * '{ProjectId}' placeholder of its URL template under SettingsProvider.OnvioRootUrl.
 */
namespace MelvaBex.OnvioClientInterface.Repositories
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net.Http;
    using MelvaBex.OnvioClientInterface.Dtos;
    using MelvaBex.OnvioClientInterface.Enumerations;
    using MelvaBex.OnvioClientInterface.Interfaces;
    using MelvaBex.OnvioClientInterface.Repositories.Interfaces;
    using MelvaBex.OnvioClientInterface.Utilities;
    using Newtonsoft.Json;

    /// <summary>
    /// Storage Document V1 Class
    /// </summary>
    public class StorageDocumentV1Repository : BaseRepository, IStorageDocumentV1Repository
    {
        /// <summary>
        /// The Constructor
        /// </summary>
        public StorageDocumentV1Repository(ISettingsProvider settingsProvider, IAuthenticationProvider authenticationProvider, IHttpHelper httpHelper)
            : base(settingsProvider, authenticationProvider, httpHelper)
        {
        }

        /// <summary>
        /// Checks if the file already exists
        /// </summary>
        public DocumentExistsV1Dto Exists(string projectId, IList<string> fileList)
        {
            /* Preconditions */
            if (string.IsNullOrEmpty(projectId))
            {
                throw new ArgumentNullException(nameof(projectId));
            }

            // An empty list is rejected as well as null, and both are reported as
            // ArgumentNullException. This means the service is never asked about zero files.
            if (fileList == null || !fileList.Any())
            {
                throw new ArgumentNullException(nameof(fileList));
            }

            /* Method */
            var urlArguments = new Dictionary<string, string> { { "{ProjectId}", projectId } };
            var url = UrlBuilder.GetUrlFromAttribute(this.SettingsProvider.OnvioRootUrl, OnvioServiceUrl.DocumentExistV1Post, urlArguments);
            // The list is serialized as a plain JSON array of strings. For example, files 'a.pdf'
            // and 'b.pdf' become the two-element array sent as the POST body.
            return this.CallWebApiAndAuthenticateIfNecessary<DocumentExistsV1Dto>(url, HttpMethod.Post, JsonConvert.SerializeObject(fileList));
        }

        /// <summary>
        /// Uploads a document
        /// </summary>
        public void Upload(string projectId, Stream sourceStream, string sourceFileName, string sourceContentType)
        {
            /* Preconditions */
            if (string.IsNullOrEmpty(projectId))
            {
                throw new ArgumentNullException(nameof(projectId));
            }

            // The stream is only checked for null. Its position and readability are left as the
            // caller set them.
            if (sourceStream == null)
            {
                throw new ArgumentNullException(nameof(sourceStream));
            }

            if (string.IsNullOrEmpty(sourceFileName))
            {
                throw new ArgumentNullException(nameof(sourceFileName));
            }

            if (string.IsNullOrEmpty(sourceContentType))
            {
                throw new ArgumentNullException(nameof(sourceContentType));
            }

            /* Method */
            var urlArguments = new Dictionary<string, string> { { "{ProjectId}", projectId } };
            // The upload target needs only the project. The file name and content type travel with
            // the stream rather than in the URL.
            var url = UrlBuilder.GetUrlFromAttribute(this.SettingsProvider.OnvioRootUrl, OnvioServiceUrl.DocumentV1Post, urlArguments);
            // The stream goes to the overload as is, with no JSON serialization. Nothing is
            // returned, so the caller gets no document id back from this method.
            this.CallWebApiAndAuthenticateIfNecessary(url, HttpMethod.Post, sourceStream, sourceFileName, sourceContentType);
        }

        /// <summary>
        /// Deletes a document
        /// </summary>
        public void Delete(string projectId, string documentId)
        {
            /* Preconditions */
            if (string.IsNullOrEmpty(projectId))
            {
                throw new ArgumentNullException(nameof(projectId));
            }

            if (string.IsNullOrEmpty(documentId))
            {
                throw new ArgumentNullException(nameof(documentId));
            }

            /* Method */
            var urlArguments = new Dictionary<string, string> { { "{ProjectId}", projectId }, { "{DocumentId}", documentId } };
            var url = UrlBuilder.GetUrlFromAttribute(this.SettingsProvider.OnvioRootUrl, OnvioServiceUrl.DocumentV1Delete, urlArguments);
            // The response is read as object and discarded, so a successful delete returns nothing
            // to the caller.
            this.CallWebApiAndAuthenticateIfNecessary<object>(url, HttpMethod.Delete, null);
        }
    }
}
