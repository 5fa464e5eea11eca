// Stand-in server: the accounts of the signed-in user (profiles), one per company the user may work
// for; from the user's seeded linked accounts and the companies.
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
            var accounts = new JArray();
            foreach (var account in (State.Get(user, "linkedAccounts") as JArray ?? new JArray()))
            {
                var companyId = State.Str(account, "companyId");
                var company = request.State.Items("companies").FirstOrDefault(c => State.Str(c, "id") == companyId);
                accounts.Add(new JObject
                {
                    ["AccountName"] = State.Str(company, "name"),
                    ["Active"] = true,
                    ["CompanyId"] = companyId,
                    ["CompanyName"] = State.Str(company, "name"),
                    ["ContactId"] = State.Str(account, "contactId") ?? State.Str(user, "contactId"),
                    ["Home"] = companyId == State.Str(user, "companyId"),
                    ["LinkedAccountId"] = State.Str(account, "linkedAccountId"),
                    ["PrimaryProduct"] = "SaMBa",
                });
            }
            return Response.Json(accounts);
        }
    }
}
