// Stand-in server: a company's main record (core), with its owner contact; from the seeded companies
// and contacts. Only the session's own company may be read.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public class CoreCompanyMain : IService
    {
        public void Register(Server server)
        {
            server.Map("GET", "/api/core/v3/companies/(?<company>[^/]+)/main", CompanyMain);
        }

        private static Response CompanyMain(Request request)
        {
            if (!string.Equals(request["company"], request.Session.CompanyId, StringComparison.OrdinalIgnoreCase))
                return Response.Empty(403, "Forbidden");
            var company = request.State.Items("companies").FirstOrDefault(c => State.Str(c, "id") == request["company"]);
            if (company == null)
                return Response.Empty(404, "Not Found");
            var ownerId = State.Str(company, "ownerContactId");
            var owner = request.State.Items("contacts").FirstOrDefault(c => State.Str(c, "id") == ownerId);
            return Response.Json(new JObject
            {
                ["Id"] = State.Str(company, "id"),
                ["Lang"] = "es-AR",
                ["OwnerContact"] = new JObject { ["Id"] = ownerId, ["Name"] = (State.Str(owner, "givenName") + " " + State.Str(owner, "familyName")).Trim() },
                ["CompanyClient"] = new JObject { ["Id"] = State.Str(company, "id"), ["Name"] = State.Str(company, "name") },
            });
        }
    }
}
