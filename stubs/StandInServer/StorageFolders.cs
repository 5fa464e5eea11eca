// Stand-in server: the documents of a storage folder (v1 folders): the file, named in Content-Disposition
// filename*; its metadata for Accept application/json; a new version put as multipart (part "file[]"), which
// takes the name it is sent with. Kept in State.Items("folderDocuments") {folderId, documentId, companyId, name,
// contentType, content (base64), modifiedDate}. A name another document of the folder holds is refused with
// 409 Conflict.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public class StorageFolders : IService
    {
        public void Register(Server server)
        {
            const string document = "/api/storage/v1/folders/(?<folder>[^/]+)/documents/(?<document>[^/]+)";
            server.Map("GET", document, Get);
            server.Map("PUT", document, Put);
        }

        /// <summary>A document of the session's company; null when unknown. Ids are compared whatever their case.</summary>
        public static JObject Find(Request request, string folderId, string documentId) =>
            Records.Where(request.State.Items("folderDocuments"), d => string.Equals(State.Str(d, "folderId"), folderId, StringComparison.OrdinalIgnoreCase)
                && string.Equals(State.Str(d, "documentId"), documentId, StringComparison.OrdinalIgnoreCase)
                && State.Str(d, "companyId") == request.Session.CompanyId).FirstOrDefault();

        private static JObject Metadata(JObject document) => new JObject
        {
            ["Data"] = new JObject
            {
                ["Id"] = State.Str(document, "documentId"),
                ["FolderId"] = State.Str(document, "folderId"),
                ["Name"] = State.Str(document, "name"),
                ["ContentType"] = State.Str(document, "contentType"),
                ["Size"] = Convert.FromBase64String(State.Str(document, "content")).Length,
                ["ModifiedDate"] = State.Str(document, "modifiedDate"),
            },
        };

        private static Response Get(Request request)
        {
            var document = Find(request, request["folder"], request["document"]);
            if (document == null)
                return Records.NotFound();
            if ((request.Header("Accept") ?? "").Contains("application/json"))
                return Response.Json(Metadata(document));
            var response = Response.Bytes(Convert.FromBase64String(State.Str(document, "content")), State.Str(document, "contentType") ?? "application/pdf");
            response.Headers["Content-Disposition"] = "attachment; filename*=UTF-8''" + Uri.EscapeDataString(State.Str(document, "name"));
            return response;
        }

        private static Response Put(Request request)
        {
            var document = Find(request, request["folder"], request["document"]);
            if (document == null)
                return Records.NotFound();
            var error = StorageDocuments.ReadFilePart(request, out var name, out var contentType, out var content);
            if (error != null)
                return error;
            var others = Records.Where(request.State.Items("folderDocuments"), d => State.Str(d, "folderId") == State.Str(document, "folderId") && d != document);
            if (others.Any(d => State.Str(d, "name") == name))
                return Response.Empty(409, "Conflict");
            lock (document)
            {
                document["name"] = name;
                document["contentType"] = contentType;
                document["content"] = Convert.ToBase64String(content);
                document["modifiedDate"] = DateTime.UtcNow.ToString("o");
                return Response.Json(Metadata(document));
            }
        }
    }
}
