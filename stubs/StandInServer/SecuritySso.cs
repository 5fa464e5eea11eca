// Stand-in server: single sign-on into a vertical. The URL names the vertical and carries a new
// one-time token and the path asked for.
using System;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public class SecuritySso : IService
    {
        public void Register(Server server)
        {
            server.Map("POST", "/api/security/v1/sso", Sso);
        }

        private static Response Sso(Request request)
        {
            var vertical = State.Str(request.Json, "Vertical");
            if (string.IsNullOrWhiteSpace(vertical))
                return Response.Text("A vertical is needed.", status: 400);

            var ssoToken = State.NewToken();
            var root = request.Raw.Url.GetLeftPart(UriPartial.Authority);
            return Response.Json(new JObject
            {
                ["Url"] = root + "/sso/" + Uri.EscapeDataString(vertical) + "?token=" + ssoToken + "&path=" + Uri.EscapeDataString(State.Str(request.Json, "Path") ?? ""),
            });
        }
    }
}
