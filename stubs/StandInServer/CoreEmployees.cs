// Stand-in server: the core employees search (v3) of a company: the seeded employees, each with its primary
// contact expanded from the seeded contacts (names, birth date, e-mail, address, the CUIL as a national identity).
// The filter is a JSON text of {items:[{property, operator, value}]}; "primaryContact.id" and "id" with EQ are known.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public class CoreEmployees : IService
    {
        public void Register(Server server)
        {
            server.Map("POST", "/api/core/v3/companies/(?<company>[^/]+)/employees/search", Search);
        }

        /// <summary>A seeded employee of the session's company; null when unknown.</summary>
        public static JObject Find(Request request, string employeeId) =>
            Records.Where(request.State.Items("employees"), e => string.Equals(State.Str(e, "id"), employeeId, StringComparison.OrdinalIgnoreCase)
                                                                 && State.Str(e, "companyId") == request.Session.CompanyId).FirstOrDefault();

        private static Response Search(Request request)
        {
            if (!Records.OwnCompany(request))
                return Records.Forbidden();
            var filter = State.Str(State.Get(request.Json, "FilterSearchSort"), "Filter");
            var items = (string.IsNullOrEmpty(filter) ? null : State.Get(JObject.Parse(filter), "items") as JArray) ?? new JArray();
            if (items.Any(i => State.Str(i, "operator") != "EQ" || !new[] { "primaryContact.id", "id" }.Contains(State.Str(i, "property"))))
                return Records.BadRequest("Only primaryContact.id and id can be filtered, with EQ.");
            var expand = (State.Str(request.Json, "Expand") ?? "").Split(',').Select(e => e.Trim()).ToList();

            var found = Records.Where(request.State.Items("employees"), e => State.Str(e, "companyId") == request["company"]
                && items.All(i => State.Str(i, "value") == State.Str(e, State.Str(i, "property") == "id" ? "id" : "contactId")));
            return Records.Page(found.Select(e => Answer(request, e, expand.Contains("primaryContactExpanded"), expand.Contains("primaryContactExpanded.nationalIdentitiesExpanded"))));
        }

        private static JObject Answer(Request request, JObject employee, bool contact, bool identities)
        {
            var person = request.State.Items("contacts").FirstOrDefault(c => State.Str(c, "id") == State.Str(employee, "contactId"));
            var answer = new JObject
            {
                ["Id"] = State.Str(employee, "id"),
                ["CompanyId"] = State.Str(employee, "companyId"),
                ["Code"] = State.Str(employee, "code"),
                ["Name"] = $"{State.Str(person, "familyName")}, {State.Str(person, "givenName")}",
                ["Lang"] = State.Str(employee, "lang"),
                ["PrimaryContact"] = new JObject { ["Id"] = State.Str(employee, "contactId") },
            };
            if (!contact || person == null)
                return answer;
            var cuil = State.Str(person, "cuil") ?? "";
            answer["PrimaryContactExpanded"] = new JObject
            {
                ["Id"] = State.Str(person, "id"),
                ["FamilyName"] = State.Str(person, "familyName"),
                ["GivenName"] = State.Str(person, "givenName"),
                ["DateOfBirth"] = State.Get(person, "birthDate"),
                ["EmailAddresses"] = new JArray(new JObject { ["EmailAddress"] = State.Str(person, "email") }),
                ["Addresses"] = new JArray(new JObject { ["AddressLine1"] = State.Str(person, "address") }),
                ["NationalIdentitiesExpanded"] = !identities || cuil.Length != 11 ? new JArray() : new JArray(new JObject
                {
                    ["Kind"] = new JObject { ["Id"] = "AR-CUIL" },
                    ["Identity"] = cuil,
                    ["Masked"] = $"{cuil.Substring(0, 2)}-{cuil.Substring(2, 8)}-{cuil.Substring(10)}",
                }),
            };
            return answer;
        }
    }
}
