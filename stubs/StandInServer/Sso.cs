// Stand-in server: the security service's single sign-on link. It opens a new session for the same user and
// company and answers a URL-encoded link to the path that carries the new token.
using System;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public class Sso : IService
    {
        public void Register(Server server)
        {
            server.Map("POST", "/api/security/v1/sso", SignOn);
        }

        private static Response SignOn(Request request)
        {
            var vertical = State.Str(request.Json, "vertical");
            var path = State.Str(request.Json, "path") ?? "/";
            string area;
            if (vertical == "StaffApplication")
                area = "staff";
            else if (vertical == "ClientApplication")
                area = "client";
            else
                return Response.Text("Unknown vertical " + vertical, status: 400);

            var session = request.State.NewSession(request.Session.User, request.Session.CompanyId, request.Session.ContactId);
            var root = request.Raw.Url.GetLeftPart(UriPartial.Authority);
            var url = $"{root}/{area}{(path.StartsWith("/") ? "" : "/")}{path}{(path.Contains("?") ? "&" : "?")}token={session.Token}";
            return Response.Json(new JObject { ["Url"] = Uri.EscapeDataString(url) });
        }
    }
}
