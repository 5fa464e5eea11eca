// Stand-in server: a company's contact details (samba-contact) with its national identities, address, phone and
// e-mail; the CUIT comes from the seeded company's taxId.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public class SambaContactCompanies : IService
    {
        public void Register(Server server)
        {
            server.Map("GET", "/api/samba-contact/v1/companies/(?<company>[^/]+)", Company);
        }

        private static Response Company(Request request)
        {
            if (!string.Equals(request["company"], request.Session.CompanyId, StringComparison.OrdinalIgnoreCase))
                return Response.Empty(403, "Forbidden");
            var company = request.State.Items("companies").FirstOrDefault(c => State.Str(c, "id") == request["company"]);
            if (company == null)
                return Response.Empty(404, "Not Found");

            var identities = new JArray();
            var taxId = State.Str(company, "taxId");
            if (!string.IsNullOrEmpty(taxId))
            {
                var digits = Regex.Replace(taxId, "[^0-9]", "");
                // Masked is the CUIT as written, with its dashes ("30-71234567-1"): the certificate request reads
                // its digits from it.
                var masked = taxId;
                identities.Add(new JObject
                {
                    ["Kind"] = new JObject { ["Id"] = "AR-CUIT", ["Name"] = "CUIT" },
                    ["CompanyId"] = State.Str(company, "id"),
                    ["Identity"] = digits,
                    ["Masked"] = masked,
                    ["CountryOfRegistration"] = "AR",
                });
            }
            return Response.Json(new JObject
            {
                ["ClientId"] = State.Str(company, "id"),
                ["CompanyDetails"] = new JObject
                {
                    ["Id"] = State.Str(company, "id"),
                    ["CompanyName"] = State.Str(company, "name"),
                    ["NationalIdentitiesExpanded"] = identities,
                    ["Addresses"] = State.Get(company, "address") is JObject address ? new JArray(address.DeepClone()) : new JArray(),
                    ["Phones"] = State.Str(company, "phone") is string phone ? new JArray(new JObject { ["PhoneNumber"] = phone }) : new JArray(),
                    ["Emails"] = State.Str(company, "email") is string email ? new JArray(new JObject { ["Email"] = email }) : new JArray(),
                },
            });
        }
    }
}
