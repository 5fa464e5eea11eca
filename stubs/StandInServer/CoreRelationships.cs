// Stand-in server: the core relationship types (seed.json "relationshipTypes") and the contact relationships
// (v4 search, create, edit), kept in State.Items("relationships"). A relationship belongs to the contact of
// its path and points to another contact through one side of a relationship type.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public class CoreRelationships : IService
    {
        private const string Contact = "/api/core/v[24]/companies/(?<company>[^/]+)/contacts/(?<contact>[^/]+)";

        public void Register(Server server)
        {
            server.Map("GET", Contact + "/relationship-types", Types);
            server.Map("POST", Contact + "/relationships/search", Search);
            server.Map("POST", Contact + "/relationships", request => Save(request, null));
            server.Map("PUT", Contact + "/relationships/(?<relationship>[^/]+)", request => Save(request, request["relationship"]));
        }

        private static JObject Owner(Request request) =>
            Records.OwnCompany(request) ? Records.Find(request.State.Items("contacts"), request["contact"], request["company"]) : null;

        /// <summary>The relationship types whose name holds the search text (all for an empty one).</summary>
        private static Response Types(Request request)
        {
            if (Owner(request) == null)
                return Records.NotFound();
            var search = request.Query("search") ?? "";
            return Records.Page(Records.Where(request.State.Items("relationshipTypes"),
                t => (State.Str(t, "name") ?? "").IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0));
        }

        private static Response Search(Request request)
        {
            if (Owner(request) == null)
                return Records.NotFound();
            var expand = (State.Str(request.Json, "Expand") ?? "").Contains("contactExpanded");
            var contacts = request.State.Items("contacts");
            return Records.Page(Records.Where(request.State.Items("relationships"), r => State.Str(r, "ownerContactId") == request["contact"]).Select(r =>
            {
                var answer = (JObject)r.DeepClone();
                var related = Records.Find(contacts, Records.RefId(r, "Contact"));
                if (expand && related != null)
                    answer["contactExpanded"] = CoreContacts.Answer(related);
                return answer;
            }));
        }

        /// <summary>Creates (no id) or edits a relationship; the related contact and the side must be known.</summary>
        private static Response Save(Request request, string id)
        {
            if (Owner(request) == null)
                return Records.NotFound();
            var relationships = request.State.Items("relationships");
            var relationship = id == null ? new JObject() : Records.Where(relationships, r => State.Str(r, "id") == id && State.Str(r, "ownerContactId") == request["contact"]).FirstOrDefault();
            if (relationship == null)
                return Records.NotFound();
            if (Records.Find(request.State.Items("contacts"), Records.RefId(request.Json, "Contact"), request["company"]) == null)
                return Records.BadRequest("Unknown related contact.");
            if (Records.Find(request.State.Items("relationshipTypes"), Records.RefId(request.Json, "RelationshipSide")) == null)
                return Records.BadRequest("Unknown relationship side.");

            lock (relationship)
                Records.Update(relationship, request.Json);
            Records.Set(relationship, "ownerContactId", request["contact"]);
            return id == null ? Response.Json(Records.Add(relationships, relationship), 201) : Response.Json(relationship);
        }
    }
}
