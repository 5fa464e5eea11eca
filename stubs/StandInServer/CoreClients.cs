// Stand-in server: the core clients service (v3 search by code, create, edit), kept in State.Items("clients").
// As in the real core, two clients of a company cannot share a code.
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public class CoreClients : IService
    {
        private const string Company = "/api/core/v3/companies/(?<company>[^/]+)/clients";

        public void Register(Server server)
        {
            server.Map("POST", Company + "/search", Search);
            server.Map("POST", Company, request => Save(request, null));
            server.Map("PUT", Company + "/(?<client>[^/]+)", request => Save(request, request["client"]));
        }

        private static Response Search(Request request)
        {
            if (!Records.OwnCompany(request))
                return Records.Forbidden();
            var code = Records.Filter(request, "clientCode");
            return Records.Page(Records.Where(request.State.Items("clients"),
                c => State.Str(c, "companyId") == request["company"] && (code == null || State.Str(c, "code") == code)));
        }

        /// <summary>Creates (no id) or edits a client; the code must be free and the primary contact known.</summary>
        private static Response Save(Request request, string id)
        {
            if (!Records.OwnCompany(request))
                return Records.Forbidden();
            var clients = request.State.Items("clients");
            var client = id == null ? new JObject() : Records.Find(clients, id, request["company"]);
            if (client == null)
                return Records.NotFound();
            var code = State.Str(request.Json, "Code");
            if (string.IsNullOrWhiteSpace(code))
                return Records.BadRequest("A client needs a Code.");
            if (Records.Where(clients, c => State.Str(c, "companyId") == request["company"] && State.Str(c, "code") == code && c != client).Count > 0)
                return Response.Text("Client code " + code + " is in use.", status: 409);
            if (Records.Find(request.State.Items("contacts"), Records.RefId(request.Json, "PrimaryContact"), request["company"]) == null)
                return Records.BadRequest("Unknown primary contact.");

            lock (client)
                Records.Update(client, request.Json);
            Records.Set(client, "companyId", request["company"]);
            return id == null ? Response.Json(Records.Add(clients, client), 201) : Response.Json(client);
        }
    }
}
