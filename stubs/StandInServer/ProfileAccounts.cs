// Stand-in server: the profiles accounts of the signed-in user, one per seeded linked account (the home
// company's included), named after the seeded companies.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public class ProfileAccounts : IService
    {
        public void Register(Server server)
        {
            server.Map("GET", "/api/profiles/v1/accounts", Accounts);
        }

        private static Response Accounts(Request request)
        {
            var user = request.Session.User;
            var companies = request.State.Items("companies").OfType<JObject>().ToList();
            var accounts = new JArray();
            foreach (var link in (State.Get(user, "linkedAccounts") as JArray ?? new JArray()).OfType<JObject>())
            {
                var companyId = State.Str(link, "companyId");
                var companyName = State.Str(companies.FirstOrDefault(c => State.Str(c, "id") == companyId), "name");
                accounts.Add(new JObject
                {
                    ["AccountName"] = companyName,
                    ["Active"] = true,
                    ["CompanyId"] = companyId,
                    ["CompanyName"] = companyName,
                    ["ContactId"] = State.Str(link, "contactId") ?? State.Str(user, "contactId"),
                    ["Home"] = companyId == State.Str(user, "companyId"),
                    ["LinkedAccountId"] = State.Str(link, "linkedAccountId"),
                });
            }
            return Response.Json(accounts);
        }
    }
}
