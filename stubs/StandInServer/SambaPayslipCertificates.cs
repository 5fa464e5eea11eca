// Stand-in server: the certificate status the payslip service keeps for each employee (State.Items
// ("certificateStatuses")) and for each company (State.Items("companyCertificates")): the PKCS#12 or certificate
// (base64), its expiry, the signing schema and the status. A first read of an employee without one stores an
// empty status (no certificate, expiry 1900-01-01, schema none). Only an employer updates the company's.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public class SambaPayslipCertificates : IService
    {
        private const string Root = "/api/samba-payslip/v1/certificate-status";
        private static readonly DateTime None = new DateTime(1900, 1, 1);

        public void Register(Server server)
        {
            server.Map("GET", Root + "/employee/(?<employee>[^/]+)", request => Employee(request) is JObject status ? Response.Json(Answer(status, "DateOfExpiration")) : Records.NotFound());
            server.Map("PUT", Root + "/employee/(?<employee>[^/]+)", UpdateEmployee);
            server.Map("GET", Root + "/company", request => Response.Json(Answer(Company(request), "ExpirationDate")));
            server.Map("PUT", Root + "/company", UpdateCompany);
        }

        private static JObject Employee(Request request)
        {
            var employee = CoreEmployees.Find(request, request["employee"]);
            if (employee == null)
                return null;
            var statuses = request.State.Items("certificateStatuses");
            lock (statuses)
            {
                var status = statuses.OfType<JObject>().FirstOrDefault(s => State.Str(s, "EmployeeId") == State.Str(employee, "id"));
                if (status == null)
                    statuses.Add(status = Empty(new JObject { ["Id"] = State.NewId(), ["CompanyId"] = request.Session.CompanyId, ["EmployeeId"] = State.Str(employee, "id") }, "DateOfExpiration"));
                return status;
            }
        }

        private static JObject Company(Request request)
        {
            var companies = request.State.Items("companyCertificates");
            lock (companies)
            {
                var status = companies.OfType<JObject>().FirstOrDefault(s => State.Str(s, "CompanyId") == request.Session.CompanyId);
                if (status == null)
                    companies.Add(status = Empty(new JObject { ["CompanyId"] = request.Session.CompanyId, ["CertificateBase64"] = "" }, "ExpirationDate"));
                return status;
            }
        }

        private static JObject Empty(JObject status, string expiry)
        {
            status["Certificate"] = null;
            status[expiry] = None;
            status["CertificateSchema"] = null;
            status["CertificateStatus"] = new JObject { ["Code"] = "PENDING", ["Description"] = "No certificate" };
            return status;
        }

        /// <summary>The stored status, with Expired worked out now.</summary>
        private static JObject Answer(JObject status, string expiry)
        {
            lock (status)
            {
                var answer = (JObject)status.DeepClone();
                answer["Expired"] = (State.Str(status, "Certificate") ?? State.Str(status, "CertificateBase64") ?? "") != "" && (DateTime)status[expiry] < DateTime.Now;
                return answer;
            }
        }

        /// <summary>Copies the sent fields onto the stored status.</summary>
        private static Response Store(JObject status, JToken sent, string expiry, params string[] fields)
        {
            var missing = fields.FirstOrDefault(f => State.Get(sent, f) == null);
            if (missing != null)
                return Records.BadRequest("Missing " + missing);
            if (!(State.Get(sent, "CertificateStatus") is JObject) || string.IsNullOrEmpty(State.Str(State.Get(sent, "CertificateStatus"), "Code")))
                return Records.BadRequest("A status needs a code.");
            lock (status)
                foreach (var field in fields.Concat(new[] { "CertificateStatus", "CertificateSchema" }))
                    status[field] = State.Get(sent, field)?.DeepClone();
            return Response.Json(Answer(status, expiry));
        }

        private static Response UpdateEmployee(Request request)
        {
            var status = Employee(request);
            if (status == null)
                return Records.NotFound();
            if (State.Str(request.Json, "Id") != State.Str(status, "Id"))
                return Response.Text("The status " + State.Str(request.Json, "Id") + " is not the employee's.", status: 409);
            return Store(status, request.Json, "DateOfExpiration", "Certificate", "DateOfExpiration");
        }

        private static Response UpdateCompany(Request request)
        {
            if (!SambaPayslipSigning.Granted(request, "Employer"))
                return Records.Forbidden();
            try
            {
                Convert.FromBase64String(State.Str(request.Json, "CertificateBase64") ?? "");
            }
            catch (FormatException)
            {
                return Records.BadRequest("CertificateBase64 is not base64.");
            }
            return Store(Company(request), request.Json, "ExpirationDate", "CertificateBase64", "ExpirationDate");
        }
    }
}
