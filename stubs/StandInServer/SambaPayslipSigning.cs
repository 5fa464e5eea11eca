// Stand-in server: the signing side of the payslip service (samba-payslip): the employee's and the company's data
// for certificate requests and signing (seeded employees' "gender", companies' "encode" and "signSettings"), the
// publishing of a signed document (its status and title go on the storage folder document, if its modifiedDate
// is the stored one), the disagreement notifications (State.Items("notifications")), the batches of documents an
// employer signs under one monitored operation (State.Items("documentSignProcesses") {operationId, folderId,
// documentId, isPatagonia, signed}) and the employee's stand-alone files to sign (State.Items("signFiles")).
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public class SambaPayslipSigning : IService
    {
        private const string Root = "/api/samba-payslip/v1";

        public void Register(Server server)
        {
            server.Map("GET", Root + "/employee-information/(?<employee>[^/]+)", EmployeeInformation);
            server.Map("GET", Root + "/company-information/(?<company>[^/]+)", CompanyInformation);
            server.Map("GET", Root + "/company-sign-settings", request => Response.Json(Company(request)?["signSettings"] ?? new JObject()));
            server.Map("PUT", Root + "/search/republish", request => Publish(request, false) ?? Response.Json(request.Json));
            server.Map("POST", Root + "/payslip/SendDisagreementNotification/(?<employee>[^/]+)", Notify);
            server.Map("POST", Root + "/document-sign/sambalink-signature-employer", request => Publish(request, true) ?? Response.Json(request.Json));
            server.Map("POST", Root + "/document-sign/sambalink-signature-employer/operation/(?<operation>[^/]+)", PublishInOperation);
            server.Map("GET", Root + "/document-sign-process/operation/(?<operation>[^/]+)", Processes);
            server.Map("PUT", Root + "/file/signature/(?<file>[^/]+)", FileSigned);
        }

        /// <summary>Whether the session's user holds the SaMBa grant named.</summary>
        public static bool Granted(Request request, string grant) =>
            State.Str(State.Get(State.Get(request.Session.User, "grants"), "SaMBa"), grant) == "Granted";

        private static JObject Company(Request request) =>
            request.State.Items("companies").OfType<JObject>().FirstOrDefault(c => State.Str(c, "id") == request.Session.CompanyId);

        private static Response EmployeeInformation(Request request)
        {
            var employee = CoreEmployees.Find(request, request["employee"]);
            return employee == null ? Records.NotFound() : Response.Json(new JObject { ["Id"] = State.Str(employee, "id"), ["Gender"] = State.Str(employee, "gender") });
        }

        private static Response CompanyInformation(Request request) =>
            !string.Equals(request["company"], request.Session.CompanyId, StringComparison.OrdinalIgnoreCase) ? Records.Forbidden()
                : State.Get(Company(request), "encode") is JObject encode ? Response.Json(encode) : Records.NotFound();

        /// <summary>
        /// Puts a published document's status and title ({id, title, data:{modifiedDate, status}}) on the storage
        /// document; null when done, else the refusal.
        /// </summary>
        private static Response Publish(Request request, bool byEmployer)
        {
            if (byEmployer && !Granted(request, "Employer"))
                return Records.Forbidden();
            var item = request.Json;
            var data = State.Get(item, "data");
            var document = Records.Where(request.State.Items("folderDocuments"), d => string.Equals(State.Str(d, "documentId"), State.Str(item, "id"), StringComparison.OrdinalIgnoreCase)
                                                                                      && State.Str(d, "companyId") == request.Session.CompanyId).FirstOrDefault();
            if (document == null)
                return Records.NotFound();
            if (Date(State.Get(data, "modifiedDate")) != Date(State.Get(document, "modifiedDate")))
                return Response.Text("The document was modified after " + State.Str(data, "modifiedDate"), status: 409);
            if (string.IsNullOrEmpty(State.Str(data, "status")))
                return Records.BadRequest("No status.");
            lock (document)
            {
                document["status"] = State.Str(data, "status");
                document["title"] = State.Str(item, "title");
                document["publishedBy"] = State.Str(request.Session.User, "userId");
            }
            return null;
        }

        /// <summary>A date sent or stored as text or read as a date; null when there is none.</summary>
        private static DateTime? Date(JToken value) =>
            value == null || value.Type == JTokenType.Null ? (DateTime?)null
                : value.Type == JTokenType.Date ? ((DateTime)value).ToUniversalTime() : DateTime.Parse((string)value, null, System.Globalization.DateTimeStyles.RoundtripKind).ToUniversalTime();

        /// <summary>Publishes a document of an operation's batch and moves the operation's progress on.</summary>
        private static Response PublishInOperation(Request request)
        {
            var operation = OperationMonitoring.Find(request, request["operation"]);
            if (operation == null)
                return Records.NotFound();
            var batch = Batch(request, operation);
            var process = batch.FirstOrDefault(p => string.Equals(State.Str(p, "documentId"), State.Str(request.Json, "id"), StringComparison.OrdinalIgnoreCase));
            if (process == null)
                return Records.NotFound();
            var refusal = Publish(request, true);
            if (refusal != null)
                return refusal;
            process["signed"] = true;
            lock (operation)
                operation["progress"] = batch.Count(p => (bool?)State.Get(p, "signed") == true) * 100 / batch.Count;
            return Response.Json(OperationMonitoring.Answer(operation));
        }

        private static System.Collections.Generic.List<JObject> Batch(Request request, JObject operation) =>
            Records.Where(request.State.Items("documentSignProcesses"), p => Guid.TryParse(State.Str(p, "operationId"), out var g) && g == Guid.Parse(State.Str(operation, "id")));

        private static Response Processes(Request request)
        {
            if (!Granted(request, "Employer"))
                return Records.Forbidden();
            var operation = OperationMonitoring.Find(request, request["operation"]);
            return operation == null ? Records.NotFound() : Response.Json(new JArray(Batch(request, operation).Select(p => new JObject
            {
                ["OperationId"] = State.Str(p, "operationId"),
                ["FolderId"] = State.Str(p, "folderId"),
                ["DocumentId"] = State.Str(p, "documentId"),
                ["IsPatagonia"] = (bool?)State.Get(p, "isPatagonia") ?? false,
            })));
        }

        private static Response Notify(Request request)
        {
            var employee = CoreEmployees.Find(request, request["employee"]);
            if (employee == null)
                return Records.NotFound();
            var notification = Records.Add(request.State.Items("notifications"), new JObject
            {
                ["kind"] = "Disagreement", ["companyId"] = request.Session.CompanyId, ["employeeId"] = State.Str(employee, "id"), ["date"] = DateTime.UtcNow.ToString("o"),
            });
            return Response.Json(notification);
        }

        /// <summary>Marks an employee's own file as signed; a file signed already is refused.</summary>
        private static Response FileSigned(Request request)
        {
            var file = Records.Where(request.State.Items("signFiles"), f => string.Equals(State.Str(f, "id"), request["file"], StringComparison.OrdinalIgnoreCase)
                                                                           && State.Str(f, "companyId") == request.Session.CompanyId).FirstOrDefault();
            var employee = file == null ? null : CoreEmployees.Find(request, State.Str(file, "employeeId"));
            if (employee == null || State.Str(employee, "contactId") != request.Session.ContactId)
                return Records.NotFound();
            if ((bool?)State.Get(file, "signed") == true)
                return Response.Text("The file is signed already.", status: 409);
            file["signed"] = true;
            file["signedDate"] = DateTime.UtcNow.ToString("o");
            return Response.Json(file);
        }
    }
}
