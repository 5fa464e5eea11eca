// Stand-in server: the documents of a storage project: exists (by name), upload (multipart, part "file[]")
// and delete; kept in State.Items("documents") with their content. A name already in the project is refused.
using System;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public class StorageDocuments : IService
    {
        private const string Documents = "/api/storage/v1/projects/(?<project>[^/]+)/documents";
        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

        public void Register(Server server)
        {
            server.Map("POST", Documents + "/exists", Exists);
            server.Map("POST", Documents, Upload);
            server.Map("DELETE", Documents + "/(?<document>[^/]+)", Delete);
        }

        private static JObject Named(Request request, string name) =>
            Records.Where(request.State.Items("documents"), d => State.Str(d, "projectId") == request["project"] && State.Str(d, "name") == name).FirstOrDefault();

        private static Response Exists(Request request)
        {
            if (StorageProjects.Find(request, request["project"]) == null)
                return Records.NotFound();
            var data = new JArray((request.Json as JArray ?? new JArray()).Select(n =>
            {
                var document = Named(request, (string)n);
                return new JObject { ["id"] = State.Str(document, "id"), ["name"] = (string)n, ["exists"] = document != null };
            }));
            return Response.Json(new JObject { ["apiVersion"] = "1", ["data"] = data });
        }

        private static Response Upload(Request request)
        {
            if (StorageProjects.Find(request, request["project"]) == null)
                return Records.NotFound();
            var error = ReadFilePart(request, out var name, out var contentType, out var content);
            if (error != null)
                return error;
            if (Named(request, name) != null)
                return Response.Text("A document named " + name + " exists.", status: 409);
            var document = Records.Add(request.State.Items("documents"), new JObject
            {
                ["projectId"] = request["project"], ["name"] = name, ["contentType"] = contentType,
                ["size"] = content.Length, ["content"] = Convert.ToBase64String(content),
            });
            return Response.Json(new JObject { ["data"] = State.Str(document, "id") }, 201);
        }

        /// <summary>
        /// Reads the multipart/form-data part "file[]": its file name, content type and bytes. Gives the
        /// 400 reply when the body is not multipart, has no such part, or the part has no file name.
        /// </summary>
        internal static Response ReadFilePart(Request request, out string name, out string contentType, out byte[] content)
        {
            name = contentType = null;
            content = null;
            var boundary = (request.Header("Content-Type") ?? "").Split(';').Select(p => p.Trim())
                .Where(p => p.StartsWith("boundary=", StringComparison.OrdinalIgnoreCase)).Select(p => p.Substring(9).Trim('"')).FirstOrDefault();
            if (boundary == null)
                return Records.BadRequest("Expected multipart/form-data.");

            // Bytes as Latin-1 characters, one to one, so the parts can be cut as text and given back as bytes.
            foreach (var part in Latin1.GetString(request.BodyBytes).Split(new[] { "--" + boundary }, StringSplitOptions.None))
            {
                var split = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (split < 0)
                    continue;
                var headers = part.Substring(0, split).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                var disposition = headers.FirstOrDefault(h => h.StartsWith("Content-Disposition:", StringComparison.OrdinalIgnoreCase)) ?? "";
                if (!disposition.Contains("name=\"file[]\"") && !disposition.Contains("name=file[]"))
                    continue;
                name = FileName(disposition);
                contentType = headers.FirstOrDefault(h => h.StartsWith("Content-Type:", StringComparison.OrdinalIgnoreCase))?.Substring(13).Trim();
                content = Latin1.GetBytes(part.Substring(split + 4, part.Length - split - 6));
                return string.IsNullOrWhiteSpace(name) ? Records.BadRequest("The file part has no file name.") : null;
            }
            return Records.BadRequest("No file[] part.");
        }

        /// <summary>The file name of a Content-Disposition line: filename*=utf-8''..., or filename=, plain or =?utf-8?B?...?=.</summary>
        internal static string FileName(string disposition)
        {
            var values = disposition.Split(';').Select(p => p.Trim()).ToList();
            var star = values.FirstOrDefault(p => p.StartsWith("filename*=", StringComparison.OrdinalIgnoreCase));
            if (star != null)
                return Uri.UnescapeDataString(star.Substring(star.IndexOf("''", StringComparison.Ordinal) + 2));
            var plain = values.FirstOrDefault(p => p.StartsWith("filename=", StringComparison.OrdinalIgnoreCase))?.Substring(9).Trim('"');
            if (plain != null && plain.StartsWith("=?utf-8?B?", StringComparison.OrdinalIgnoreCase))
                return Encoding.UTF8.GetString(Convert.FromBase64String(plain.Substring(10, plain.Length - 12)));
            return plain == null ? null : Encoding.UTF8.GetString(Latin1.GetBytes(plain));
        }

        private static Response Delete(Request request)
        {
            if (StorageProjects.Find(request, request["project"]) == null)
                return Records.NotFound();
            var document = Records.Where(request.State.Items("documents"), d => State.Str(d, "id") == request["document"] && State.Str(d, "projectId") == request["project"]).FirstOrDefault();
            if (document == null)
                return Records.NotFound();
            Records.Remove(request.State.Items("documents"), document);
            return Response.Empty(204);
        }
    }
}
