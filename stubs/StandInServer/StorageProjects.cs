// Stand-in server: the storage projects (client folders) of the session's company: exists, create and
// member permissions; kept in State.Items("projects").
using System.Linq;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public class StorageProjects : IService
    {
        private static readonly string[] Keys = { "name", "productType", "primaryAssociationId", "primaryAssociationType", "processingYear" };

        public void Register(Server server)
        {
            server.Map("POST", "/api/storage/v1/projects/exists", Exists);
            server.Map("POST", "/api/storage/v1/projects", Create);
            server.Map("PUT", "/api/storage/v1/projects/(?<project>[^/]+)/permissions", Permissions);
        }

        /// <summary>A project of the session's company.</summary>
        public static JObject Find(Request request, string id) => Records.Find(request.State.Items("projects"), id, request.Session.CompanyId);

        /// <summary>For each project asked about, whether one with the same name, type, association and year exists.</summary>
        private static Response Exists(Request request)
        {
            var data = new JArray();
            foreach (var asked in request.Json as JArray ?? new JArray())
            {
                var project = Records.Where(request.State.Items("projects"), p => State.Str(p, "companyId") == request.Session.CompanyId
                    && Keys.All(k => State.Str(p, k) == State.Str(asked, k))).FirstOrDefault();
                data.Add(new JObject { ["exists"] = project != null, ["project"] = project?.DeepClone() });
            }
            return Response.Json(new JObject { ["apiVersion"] = "1", ["data"] = data });
        }

        private static Response Create(Request request)
        {
            if (!(request.Json is JObject project) || string.IsNullOrWhiteSpace(State.Str(project, "name")))
                return Records.BadRequest("A project needs a name.");
            project["companyId"] = request.Session.CompanyId;
            project["permissions"] = new JArray();
            return Response.Json(new JObject { ["data"] = State.Str(Records.Add(request.State.Items("projects"), project), "id") }, 201);
        }

        /// <summary>Gives a member a role on the project (replacing the member's former one).</summary>
        private static Response Permissions(Request request)
        {
            var project = Find(request, request["project"]);
            if (project == null)
                return Records.NotFound();
            var memberId = State.Str(request.Json, "MemberId");
            if (string.IsNullOrWhiteSpace(memberId) || string.IsNullOrWhiteSpace(State.Str(request.Json, "Role")))
                return Records.BadRequest("A permission needs a MemberId and a Role.");
            lock (project)
            {
                var permissions = (JArray)project["permissions"];
                foreach (var old in permissions.Where(p => State.Str(p, "MemberId") == memberId).ToList())
                    permissions.Remove(old);
                permissions.Add(request.Json.DeepClone());
            }
            return Response.Json(request.Json);
        }
    }
}
