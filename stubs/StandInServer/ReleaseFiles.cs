// Stand-in server: the program's release files under /ua/smb/-data/{region}-{lang}/staff/: version.txt
// with the seeded release version, and the installer for a culture. The seed names the release version
// and its cultures; the installer served here is a generated stand-in file (no real installer is held),
// whose bytes name the version and culture.
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public class ReleaseFiles : IService
    {
        private const string Folder = "/ua/smb/-data/(?<region>[a-z]{2})-(?<lang>[a-z]{2})/staff/";

        public void Register(Server server)
        {
            server.Map("GET", Folder + "version.txt", Version, auth: false);
            server.Map("GET", Folder + "(?<name>[a-z_]+_installer)\\.(?<culture>[a-z]{2}_[a-z]{2})\\.msi", Installer, auth: false);
        }

        /// <summary>The seeded release, when it is published for the folder's culture.</summary>
        private static JToken Release(Request request)
        {
            var release = State.Get(request.State.Seed, "release");
            var culture = request["lang"] + "-" + request["region"];
            var cultures = State.Get(release, "cultures") as JArray ?? new JArray();
            return cultures.Any(c => string.Equals((string)c, culture, System.StringComparison.OrdinalIgnoreCase)) ? release : null;
        }

        private static Response Version(Request request)
        {
            var release = Release(request);
            return release == null ? Response.Empty(404, "Not Found") : Response.Text(State.Str(release, "version"));
        }

        private static Response Installer(Request request)
        {
            var release = Release(request);
            // The installer's culture (lang_region) must be the folder's (region-lang).
            if (release == null || request["culture"] != (request["lang"] + "_" + request["region"]).ToLowerInvariant())
                return Response.Empty(404, "Not Found");
            var text = $"Stand-in installer {request["name"]} {State.Str(release, "version")} {request["culture"]}";
            var response = Response.Bytes(Encoding.UTF8.GetBytes(text), "application/x-msi");
            response.Headers["Content-Disposition"] = $"attachment; filename={request["name"]}.{request["culture"]}.msi";
            return response;
        }
    }
}
