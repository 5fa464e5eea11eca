// Stand-in server: the security service (sign-in, session check, session bindings). A plain stand-in:
// a seeded user and password get a new long token; nothing else is checked.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public class Security : IService
    {
        public void Register(Server server)
        {
            server.Map("POST", "/api/security/v[12]/sessions", SignIn, auth: false);
            server.Map("POST", "/api/security/v[12]/sessions/accounts/(?<account>[^/]+)", SignInToAccount);
            server.Map("POST", "/v1/accounts", EcosystemSignIn, auth: false);
            server.Map("GET", "/api/security/v[12]/sessions", request => Response.Json(new JObject
            {
                ["PrismGuid"] = State.Str(request.Session.User, "userId"),
                ["UserName"] = State.Str(request.Session.User, "username"),
            }));
            server.Map("GET", "/api/security/v1/session-bindings", Bindings);
        }

        private static Response SignIn(Request request)
        {
            var session = request.State.SignIn(State.Str(request.Json, "username"), State.Str(request.Json, "password"));
            return session == null ? Response.Empty(401, "Unauthorized") : Response.Json(new JObject { ["LongToken"] = session.Token });
        }

        /// <summary>Ecosystem sign-in: the seeded user whose userId is the userCode, in the company named by the subscriberCode.</summary>
        private static Response EcosystemSignIn(Request request)
        {
            var user = request.State.Items("users").OfType<JObject>().FirstOrDefault(u =>
                State.Str(u, "userId") == State.Str(request.Json, "userCode") && State.Str(u, "companyId") == State.Str(request.Json, "subscriberCode"));
            return user == null ? Response.Empty(401, "Unauthorized")
                : Response.Json(new JObject { ["LongToken"] = request.State.NewSession(user, State.Str(user, "companyId"), State.Str(user, "contactId")).Token });
        }

        /// <summary>A token for one of the user's linked accounts: the session then works for that company.</summary>
        private static Response SignInToAccount(Request request)
        {
            var account = (State.Get(request.Session.User, "linkedAccounts") as JArray ?? new JArray())
                .FirstOrDefault(a => State.Str(a, "linkedAccountId") == request["account"]);
            if (account == null)
                return Response.Empty(404, "Not Found");
            var session = request.State.NewSession(request.Session.User, State.Str(account, "companyId"), State.Str(account, "contactId") ?? request.Session.ContactId);
            return Response.Json(new JObject { ["LongToken"] = session.Token });
        }

        /// <summary>The session's company, contact, grants and the routing table of this server's own services.</summary>
        private static Response Bindings(Request request)
        {
            var root = request.Raw.Url.GetLeftPart(System.UriPartial.Authority);
            var routes = new JObject();
            foreach (var route in (State.Get(request.State.Seed, "routes") as JObject ?? new JObject()).Properties())
                routes[route.Name] = root + (string)route.Value;
            return Response.Json(new JObject
            {
                ["sessionId"] = request.Session.Token.Substring(0, 32),
                ["companyId"] = request.Session.CompanyId,
                ["contactId"] = request.Session.ContactId,
                ["SslEnabled"] = false,
                ["InfrastructureAccessControls"] = new JArray(),
                ["RoutingTable"] = routes,
                ["ApplicationConfiguration"] = new JObject { ["CompanyId"] = request.Session.CompanyId, ["ContactId"] = request.Session.ContactId },
                ["FeatureResourcePermissions"] = new JObject
                {
                    ["FeatureResourcePermissionsMap"] = State.Get(request.Session.User, "grants")?.DeepClone() ?? new JObject(),
                },
            });
        }
    }
}
