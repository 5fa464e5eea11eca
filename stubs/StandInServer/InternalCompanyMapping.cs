// Stand-in server: the internal company mapping (no Authorization): a parent company and one of its
// clients map to a child company; a mapped pair gets a session token for the child company. Mappings
// are kept in State.Items("companyMappings").
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public class InternalCompanyMapping : IService
    {
        private const string Root = "/api/internalcompanymapping";

        public void Register(Server server)
        {
            server.Map("POST", Root + "/v1/sessions/child-company/parent-company-id/(?<parent>[^/]+)/client-id/(?<client>[^/]+)", Token, auth: false);
            server.Map("GET", Root + "/v1/mapping/parentCompany/(?<parent>[^/]+)/client/(?<client>[^/]+)", Find, auth: false);
            server.Map("POST", Root + "/v2/mapping", Create, auth: false);
        }

        private static JObject Mapping(State state, string parent, string client)
        {
            var mappings = state.Items("companyMappings");
            lock (mappings)
                return mappings.OfType<JObject>().FirstOrDefault(m =>
                    string.Equals(State.Str(m, "parentCompanyId"), parent, StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(State.Str(m, "clientId"), client, StringComparison.OrdinalIgnoreCase));
        }

        private static JObject Company(State state, string id) =>
            state.Items("companies").OfType<JObject>().FirstOrDefault(c => string.Equals(State.Str(c, "id"), id, StringComparison.OrdinalIgnoreCase));

        /// <summary>A session for the child company, held by the parent company's owner.</summary>
        private static Response Token(Request request)
        {
            var mapping = Mapping(request.State, request["parent"], request["client"]);
            if (mapping == null)
                return Response.Empty(404, "Not Found");
            var parent = Company(request.State, request["parent"]);
            var child = Company(request.State, State.Str(mapping, "childCompanyId"));
            var user = request.State.Items("users").OfType<JObject>()
                .Where(u => string.Equals(State.Str(u, "companyId"), request["parent"], StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(u => State.Str(u, "contactId") == State.Str(parent, "ownerContactId")).FirstOrDefault();
            if (user == null || child == null)
                return Response.Empty(404, "Not Found");
            var session = request.State.NewSession(user, State.Str(child, "id"), State.Str(child, "ownerContactId"));
            return Response.Json(new JValue(session.Token));
        }

        /// <summary>The mapping, or the JSON null when the pair is not mapped.</summary>
        private static Response Find(Request request) =>
            Response.Json((JToken)Mapping(request.State, request["parent"], request["client"]) ?? JValue.CreateNull());

        /// <summary>Maps a parent company's client to a known child company, replacing an earlier mapping of the pair.</summary>
        private static Response Create(Request request)
        {
            var body = request.Json;
            var parent = State.Str(body, "parentCompanyId");
            var client = State.Str(body, "clientId");
            var child = State.Str(body, "childCompanyId");
            if (string.IsNullOrWhiteSpace(parent) || string.IsNullOrWhiteSpace(client) || string.IsNullOrWhiteSpace(child))
                return Response.Text("parentCompanyId, clientId and childCompanyId are needed.", status: 400);
            if (Company(request.State, parent) == null || Company(request.State, child) == null)
                return Response.Empty(404, "Not Found");

            var mappings = request.State.Items("companyMappings");
            lock (mappings)
            {
                var mapping = Mapping(request.State, parent, client);
                if (mapping == null)
                    mappings.Add(mapping = new JObject { ["id"] = State.NewId(), ["parentCompanyId"] = parent, ["clientId"] = client });
                mapping["childCompanyId"] = child;
                return Response.Json(mapping);
            }
        }
    }
}
