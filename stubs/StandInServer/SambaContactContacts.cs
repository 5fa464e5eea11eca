// Stand-in server: the samba-contact service's contacts, read from the seeded contacts. A contact's first
// national identity is its seeded CUIL, written with dashes; identities stored through the core service
// follow it.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public class SambaContactContacts : IService
    {
        public void Register(Server server)
        {
            server.Map("GET", "/api/samba-contact/v1/contacts/(?<contact>[^/]+)", Contact);
        }

        private static Response Contact(Request request)
        {
            var contact = request.State.Items("contacts").OfType<JObject>().FirstOrDefault(c => State.Str(c, "id") == request["contact"]);
            // A session sees the contacts of its company and its own contact.
            if (contact == null || (State.Str(contact, "companyId") != request.Session.CompanyId && request["contact"] != request.Session.ContactId))
                return Response.Empty(404, "Not Found");

            var identities = new JArray();
            var cuil = State.Str(contact, "cuil");
            if (!string.IsNullOrEmpty(cuil) && cuil.Length == 11)
            {
                identities.Add(new JObject
                {
                    ["Kind"] = new JObject { ["Id"] = "AR-CUIL" },
                    ["Identity"] = $"{cuil.Substring(0, 2)}-{cuil.Substring(2, 8)}-{cuil.Substring(10)}",
                    ["CompanyId"] = State.Str(contact, "companyId"),
                });
            }
            foreach (var stored in request.State.Items("nationalIdentities").OfType<JObject>().Where(i => State.Str(i, "contactId") == request["contact"]))
                identities.Add(stored.DeepClone());

            return Response.Json(new JObject
            {
                ["Id"] = State.Str(contact, "id"),
                ["FirstName"] = State.Str(contact, "givenName"),
                ["LastName"] = State.Str(contact, "familyName"),
                ["DisplayAs"] = $"{State.Str(contact, "familyName")}, {State.Str(contact, "givenName")}",
                ["Emails"] = new JArray(new JObject { ["Email"] = State.Str(contact, "email"), ["PrimaryEmail"] = State.Str(contact, "email") }),
                ["NationalIdentitiesExpanded"] = identities,
            });
        }
    }
}
