// Stand-in server: the core national identities of a contact (v1), one per kind, kept in
// State.Items("nationalIdentities"). An empty identity blanks that kind.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public class CoreNationalIdentities : IService
    {
        private const string Identities = "/api/core/v1/companies/(?<company>[^/]+)/contacts/(?<contact>[^/]+)/national-identities";
        private static readonly string[] Kinds = { "AR-NS", "AR-CUIT", "AR-DNI", "AR-CUIL", "AR-P", "AR-E" };

        public void Register(Server server)
        {
            server.Map("GET", Identities, List);
            server.Map("PUT", Identities + "/(?<kind>[^/]+)", Put);
        }

        private static bool KnownContact(Request request) =>
            Records.OwnCompany(request) && Records.Find(request.State.Items("contacts"), request["contact"], request["company"]) != null;

        private static Response List(Request request)
        {
            if (!KnownContact(request))
                return Records.NotFound();
            return Response.Json(new JArray(Records.Where(request.State.Items("nationalIdentities"), i => State.Str(i, "contactId") == request["contact"])));
        }

        private static Response Put(Request request)
        {
            if (!KnownContact(request))
                return Records.NotFound();
            if (!Kinds.Contains(request["kind"]))
                return Records.BadRequest("Unknown identity kind " + request["kind"]);
            var identities = request.State.Items("nationalIdentities");
            var identity = Records.Where(identities, i => State.Str(i, "contactId") == request["contact"] && Records.RefId(i, "kind") == request["kind"]).FirstOrDefault();
            var added = identity == null;
            identity = identity ?? new JObject();
            lock (identity)
                Records.Update(identity, request.Json);
            Records.Set(identity, "identity", State.Str(request.Json, "Identity") ?? "");
            Records.Set(identity, "companyId", request["company"]);
            Records.Set(identity, "contactId", request["contact"]);
            Records.Set(identity, "kind", new JObject { ["id"] = request["kind"] });
            return Response.Json(added ? Records.Add(identities, identity) : identity);
        }
    }
}
