/*
 * Works on documents inside one storage project, with every call keyed by projectId. It checks
 * which entries of a file list exist, uploads a stream under a file name and content type, and
 * deletes a document by its id.
 */
using System.Collections.Generic;
using System.IO;
using MelvaBex.OnvioClientInterface.Dtos;

namespace MelvaBex.OnvioClientInterface.Repositories.Interfaces {
    public interface IStorageDocumentV1Repository : IBaseRepository {
        DocumentExistsV1Dto Exists(string projectId, IList<string> fileList);
        void Upload(string projectId, Stream sourceStream, string sourceFileName, string sourceContentType);
        /// <summary>
        /// Deletes one document of the project.
        /// </summary>
        void Delete(string projectId, string documentId);
    }
}
