// Stand-in server: a company's contact details (samba-contact) with its national identities; the CUIT
// comes from the seeded company's taxId, masked all but its prefix and its last three digits.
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
                var shown = 0;
                // "30-71234567-1" becomes "30-XXXXXX67-1": the first two and the last three digits stay.
                var masked = new string(taxId.Select(ch => !char.IsDigit(ch) ? ch : (shown++ < 2 || shown > digits.Length - 3) ? ch : 'X').ToArray());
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
                },
            });
        }
    }
}
