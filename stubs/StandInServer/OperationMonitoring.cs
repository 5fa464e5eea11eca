// Stand-in server: the operation-monitoring service: a long operation's status, progress and metadata, kept in
// State.Items("operations") {id, companyId, status, progress, metadata}. Metadata is JSON text (a quoted string
// for text); anything else is refused.
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public class OperationMonitoring : IService
    {
        public static readonly string[] Statuses = { "Queued", "Executing", "Failed", "Finished" };

        public void Register(Server server)
        {
            const string operation = "/api/operation-monitoring/v1/operations/(?<operation>[^/]+)";
            server.Map("GET", operation, request => Find(request, request["operation"]) is JObject found ? Response.Json(Answer(found)) : Records.NotFound());
            server.Map("PUT", operation, Update);
        }

        /// <summary>An operation of the session's company by its id in any GUID format; null when unknown.</summary>
        public static JObject Find(Request request, string id) =>
            !Guid.TryParse(id, out var guid) ? null
                : Records.Where(request.State.Items("operations"), o => Guid.TryParse(State.Str(o, "id"), out var g) && g == guid && State.Str(o, "companyId") == request.Session.CompanyId).FirstOrDefault();

        public static JObject Answer(JObject operation) => new JObject
        {
            ["Id"] = State.Str(operation, "id"),
            ["Status"] = State.Str(operation, "status"),
            ["Progress"] = (int?)State.Get(operation, "progress") ?? 0,
            ["Metadata"] = State.Str(operation, "metadata") ?? "",
        };

        private static Response Update(Request request)
        {
            var operation = Find(request, request["operation"]);
            if (operation == null)
                return Records.NotFound();
            var status = State.Str(request.Json, "Status");
            var progress = (int?)State.Get(request.Json, "Progress") ?? 0;
            var metadata = State.Str(request.Json, "Metadata") ?? "";
            if (!Statuses.Contains(status) || progress < 0 || progress > 100)
                return Records.BadRequest("Status is one of " + string.Join(", ", Statuses) + "; Progress 0 to 100.");
            try
            {
                if (metadata.Length > 0)
                    JToken.Parse(metadata);
            }
            catch (JsonException)
            {
                return Records.BadRequest("Metadata is not JSON: " + metadata);
            }
            lock (operation)
            {
                operation["status"] = status;
                operation["progress"] = progress;
                operation["metadata"] = metadata;
                return Response.Json(Answer(operation));
            }
        }
    }
}
