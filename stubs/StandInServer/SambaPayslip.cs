// Stand-in server: the payslip service (samba-payslip): saving payslips (a zip of PDFs plus JSON
// metadata, multipart), the company's search-index migration and the folder permissions between
// employees. Employees are found or created in State.Items("employees") by their id, payslips kept in
// State.Items("payslips"). The per-employee save (v5) takes at most "payslipSaveLimit" saves of a
// company in a time window (seed.json) and answers 429 beyond it, as a rate-limited service does.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public class SambaPayslip : IService
    {
        private const string Root = "/api/samba-payslip";
        private static readonly Encoding Latin1 = Encoding.GetEncoding("ISO-8859-1");

        public void Register(Server server)
        {
            server.Map("POST", Root + "/v1/payslip/savePayslipsV3", request => Save(request, false));
            server.Map("POST", Root + "/v1/payslip/save-payslip-v5/check-migration-index/(?<check>true|false)/is-signature-enabled/(?<sign>true|false)", SaveV5);
            server.Map("GET", Root + "/v1/search/migrate-index/complete", request => Index(request, false));
            server.Map("POST", Root + "/v1/search/migrate-index", request => Index(request, true));
            server.Map("PUT", Root + "/v1/document-permissions/employee/(?<owner>[^/]+)/folder-permissions/(?<employee>[^/]+)/role/(?<role>[^/]+)", Permissions);
        }

        private static ConcurrentDictionary<string, bool> Migrated(Request request) => request.State.Bag<ConcurrentDictionary<string, bool>>("payslip-index");

        private static Response Index(Request request, bool migrate)
        {
            if (migrate)
                Migrated(request)[request.Session.CompanyId] = true;
            Migrated(request).TryGetValue(request.Session.CompanyId, out var complete);
            return Response.Json(new JObject { ["Id"] = request.Session.CompanyId, ["IsComplete"] = complete });
        }

        private static Response SaveV5(Request request)
        {
            if (request["check"] == "true" && !Migrated(request).ContainsKey(request.Session.CompanyId))
                return Response.Text("The search index of the company is not migrated.", status: 409);

            var limit = State.Get(request.State.Seed, "payslipSaveLimit");
            var count = (int?)State.Get(limit, "count") ?? int.MaxValue;
            var window = TimeSpan.FromSeconds((double?)State.Get(limit, "seconds") ?? 1);
            var saves = request.State.Bag<ConcurrentDictionary<string, Queue<DateTime>>>("payslip-saves").GetOrAdd(request.Session.CompanyId, _ => new Queue<DateTime>());
            lock (saves)
            {
                while (saves.Count > 0 && DateTime.UtcNow - saves.Peek() > window)
                    saves.Dequeue();
                if (saves.Count >= count)
                    return Response.Text("Too many payslip saves; try again later.", status: 429);
                saves.Enqueue(DateTime.UtcNow);
            }
            return Save(request, request["sign"] == "true");
        }

        /// <summary>
        /// Each metadata item names an employee and the zip entry holding the payslip; the reply lists
        /// per employee the processes run and their status, and counts the employees fully saved.
        /// </summary>
        private static Response Save(Request request, bool signatureEnabled)
        {
            var parts = Multipart(request);
            if (parts == null || !parts.TryGetValue("metadata", out var metadataBytes))
                return Response.Text("Expected multipart/form-data with a metadata part.", status: 400);
            var metadata = JToken.Parse(Encoding.UTF8.GetString(metadataBytes));
            var entries = new Dictionary<string, byte[]>();
            if (parts.TryGetValue("content", out var content))
            {
                using (var zip = new ZipArchive(new MemoryStream(content), ZipArchiveMode.Read))
                    foreach (var entry in zip.Entries)
                        using (var data = new MemoryStream())
                        {
                            entry.Open().CopyTo(data);
                            entries[entry.FullName] = data.ToArray();
                        }
            }

            var employees = new JArray();
            int success = 0, fails = 0;
            foreach (var item in metadata is JArray array ? array : new JArray(metadata))
            {
                var processes = new JArray();
                var employeeId = State.Str(item, "employeeId");
                if (string.IsNullOrWhiteSpace(employeeId))
                {
                    processes.Add(Process("Find or create error", "value cannot be null or empty string: employeeId"));
                }
                else
                {
                    FindOrCreateEmployee(request, employeeId);
                    processes.Add(Process("Employee find or create"));
                    var fileName = State.Str(item, "payrollFileName");
                    if (string.IsNullOrEmpty(fileName) || !entries.TryGetValue(fileName, out var pdf) || pdf.Length == 0)
                    {
                        processes.Add(Process("Upload Document", "value cannot be null: the content holds no file named '" + fileName + "'"));
                    }
                    else
                    {
                        var payslips = request.State.Items("payslips");
                        lock (payslips)
                            payslips.Add(new JObject
                            {
                                ["id"] = State.NewId(),
                                ["companyId"] = request.Session.CompanyId,
                                ["employeeId"] = employeeId,
                                ["fileName"] = fileName,
                                ["size"] = pdf.Length,
                                ["documentUploadProcessDate"] = State.Get(item, "documentUploadProcessDate")?.DeepClone(),
                                ["signatureRequested"] = signatureEnabled,
                                ["isPatagonia"] = request.Query("isPatagonia") == "true",
                                ["signCompany"] = request.Query("signCompany") == "true",
                            });
                        processes.Add(Process("Upload Document"));
                        if (signatureEnabled)
                            processes.Add(Process("Sign Reminder notification"));
                    }
                }

                if (processes.All(p => State.Str(p, "Status") == "Success"))
                    success++;
                else
                    fails++;
                employees.Add(new JObject { ["Processes"] = processes, ["Employee"] = item.DeepClone() });
            }
            return Response.Json(new JObject { ["Employees"] = employees, ["Success"] = success, ["Fails"] = fails });
        }

        private static JObject Process(string name, string error = null) =>
            new JObject { ["ProcessName"] = name, ["Status"] = error == null ? "Success" : "Fail", ["ErrorMessage"] = error };

        private static JObject FindOrCreateEmployee(Request request, string employeeId)
        {
            var items = request.State.Items("employees");
            lock (items)
            {
                var employee = items.OfType<JObject>().FirstOrDefault(e => State.Str(e, "id") == employeeId && State.Str(e, "companyId") == request.Session.CompanyId);
                if (employee == null)
                    items.Add(employee = new JObject { ["id"] = employeeId, ["companyId"] = request.Session.CompanyId });
                return employee;
            }
        }

        /// <summary>Gives one employee a role (0 owner, 1 contributor, 2 reviewer) on the folder of another.</summary>
        private static Response Permissions(Request request)
        {
            if (!int.TryParse(request["role"], out var role) || role < 0 || role > 2)
                return Response.Text("The role is 0, 1 or 2.", status: 400);
            var employees = request.State.Items("employees");
            lock (employees)
                if (new[] { request["owner"], request["employee"] }.Any(id => !employees.OfType<JObject>().Any(e => State.Str(e, "id") == id && State.Str(e, "companyId") == request.Session.CompanyId)))
                    return Response.Empty(404, "Not Found");

            var permissions = request.State.Items("folderPermissions");
            lock (permissions)
            {
                var permission = permissions.OfType<JObject>().FirstOrDefault(p => State.Str(p, "ownerEmployeeId") == request["owner"] && State.Str(p, "employeeId") == request["employee"]);
                if (permission == null)
                    permissions.Add(permission = new JObject { ["companyId"] = request.Session.CompanyId, ["ownerEmployeeId"] = request["owner"], ["employeeId"] = request["employee"] });
                permission["role"] = role;
                return Response.Json(permission);
            }
        }

        /// <summary>The parts of a multipart/form-data body by name; null for another body.</summary>
        private static Dictionary<string, byte[]> Multipart(Request request)
        {
            var boundary = Regex.Match(request.Header("Content-Type") ?? "", "boundary=\"?([^\";]+)\"?", RegexOptions.IgnoreCase);
            if (!boundary.Success)
                return null;
            var parts = new Dictionary<string, byte[]>();
            foreach (var part in Latin1.GetString(request.BodyBytes).Split(new[] { "--" + boundary.Groups[1].Value }, StringSplitOptions.None))
            {
                var headerEnd = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (headerEnd < 0)
                    continue;
                var name = Regex.Match(part.Substring(0, headerEnd), "[;\\s]name=\"?([^\";\r\n]+)\"?", RegexOptions.IgnoreCase);
                if (!name.Success)
                    continue;
                var body = part.Substring(headerEnd + 4);
                parts[name.Groups[1].Value] = Latin1.GetBytes(body.EndsWith("\r\n") ? body.Substring(0, body.Length - 2) : body);
            }
            return parts;
        }
    }
}
