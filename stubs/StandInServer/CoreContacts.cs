// Stand-in server: the core contacts service (v7 search, create, edit) and the client-centre access grant.
// Contacts are kept in State.Items("contacts"), beside the seeded ones.
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public class CoreContacts : IService
    {
        private const string Company = "/api/core/v7/companies/(?<company>[^/]+)/contacts";

        public void Register(Server server)
        {
            server.Map("POST", Company + "/search", Search);
            server.Map("POST", Company, Create);
            server.Map("PUT", Company + "/(?<contact>[^/]+)", Edit);
            server.Map("PUT", "/api/security/v1/companies/(?<company>[^/]+)/contacts/(?<contact>[^/]+)/client/access", ClientAccess);
        }

        /// <summary>A contact as answered: the stored record with its lists never null.</summary>
        public static JObject Answer(JObject contact)
        {
            var answer = (JObject)contact.DeepClone();
            foreach (var list in new[] { "PhoneNumbers", "Addresses", "EmailAddresses" })
                if (!(State.Get(answer, list) is JArray))
                    Records.Set(answer, list, new JArray());
            return answer;
        }

        private static Response Search(Request request)
        {
            if (!Records.OwnCompany(request))
                return Records.Forbidden();
            var id = Records.Filter(request, "contact.Id");
            return Records.Page(Records.Where(request.State.Items("contacts"),
                c => State.Str(c, "companyId") == request["company"] && (id == null || State.Str(c, "id") == id)).ConvertAll(Answer));
        }

        private static Response Create(Request request)
        {
            if (!Records.OwnCompany(request))
                return Records.Forbidden();
            if (!(request.Json is JObject contact) || string.IsNullOrWhiteSpace(State.Str(contact, "DisplayAs")))
                return Records.BadRequest("A contact needs DisplayAs.");
            Records.Set(contact, "companyId", request["company"]);
            return Response.Json(Answer(Records.Add(request.State.Items("contacts"), contact)), 201);
        }

        private static Response Edit(Request request)
        {
            if (!Records.OwnCompany(request))
                return Records.Forbidden();
            var contact = Records.Find(request.State.Items("contacts"), request["contact"], request["company"]);
            if (contact == null)
                return Records.NotFound();
            lock (contact)
                Records.Update(contact, request.Json);
            Records.Set(contact, "companyId", request["company"]);
            return Response.Json(Answer(contact));
        }

        /// <summary>Gives the contact access to the client centre.</summary>
        private static Response ClientAccess(Request request)
        {
            if (!Records.OwnCompany(request))
                return Records.Forbidden();
            var contact = Records.Find(request.State.Items("contacts"), request["contact"], request["company"]);
            if (contact == null)
                return Records.NotFound();
            Records.Set(contact, "clientAccess", true);
            return Response.Json(new JObject { ["code"] = "Granted", ["message"] = "Client access granted to " + State.Str(contact, "DisplayAs") });
        }
    }
}
