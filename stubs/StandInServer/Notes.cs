// Stand-in server: the notes service's comments, kept in State.Items("notes"). A comment is for an entity of
// the session's own company and carries its text.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public class Notes : IService
    {
        public void Register(Server server)
        {
            server.Map("POST", "/api/notes/v1/comments", Comments);
        }

        private static Response Comments(Request request)
        {
            var items = State.Get(request.Json, "items") as JArray;
            if (items == null || items.Count == 0)
                return Records.BadRequest("No items.");
            if (items.Any(i => State.Str(i, "CompanyId") != request.Session.CompanyId))
                return Records.Forbidden();
            if (items.Any(i => string.IsNullOrWhiteSpace(State.Str(i, "EntityId")) || string.IsNullOrWhiteSpace(State.Str(i, "NoteData"))))
                return Records.BadRequest("A comment needs EntityId and NoteData.");
            var stored = new JArray(items.Select(i =>
            {
                var note = (JObject)i.DeepClone();
                note["createdDate"] = DateTime.UtcNow.ToString("o");
                return Records.Add(request.State.Items("notes"), note);
            }));
            return Response.Json(new JObject { ["items"] = stored }, 201);
        }
    }
}
