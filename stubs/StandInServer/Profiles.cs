// Stand-in server: the profiles registration, which lets a contact of the company sign in to the portal
// with an e-mail address; kept in State.Items("registrations"), one per contact.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public class Profiles : IService
    {
        public void Register(Server server)
        {
            server.Map("POST", "/api/profiles/v1/registration", Registration);
        }

        private static Response Registration(Request request)
        {
            var companyId = State.Str(request.Json, "companyId");
            var contactId = State.Str(request.Json, "contactId");
            var email = State.Str(request.Json, "email");
            if (companyId != request.Session.CompanyId)
                return Records.Forbidden();
            if (Records.Find(request.State.Items("contacts"), contactId, companyId) == null)
                return Records.NotFound();
            if (string.IsNullOrWhiteSpace(email) || !email.Contains("@"))
                return Records.BadRequest("A registration needs an e-mail address.");

            var registrations = request.State.Items("registrations");
            var registration = Records.Where(registrations, r => State.Str(r, "contactId") == contactId).FirstOrDefault();
            if (registration == null)
                registration = Records.Add(registrations, new JObject { ["companyId"] = companyId, ["contactId"] = contactId });
            registration["email"] = email;
            return Response.Json(registration);
        }
    }
}
