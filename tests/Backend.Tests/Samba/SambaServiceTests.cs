/*
 * Runs the payslip, e-sales and e-financial clients against the in-process HTTP server that
 * ServerFixture starts once for the "server" collection. Each test sets the process-wide
 * credentials with SignInAs and builds its clients with no arguments, so the signed-in user is
 * whoever the last SignInAs named. It then calls a client method and checks the reply and the
 * server's State collections. State is shared across tests, so the checks filter by ids or
 * prefixes each test alone uses, and any seed value a test changes is put back in a finally block.
 */
using System;
using System.Linq;
using MelvaBex.SambaClientInterface;
using MelvaBex.SambaClientInterface.Dtos;
using MelvaBex.SambaClientInterface.Enumerations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using static Backend.Tests.Samba.SambaTestKit;

namespace Backend.Tests.Samba
{
    /// <summary>
    /// Joining this xUnit collection means the one ServerFixture is injected here, and these tests
    /// never run in parallel with the other classes that share the server.
    /// </summary>
    [Collection("server")]
    public class SambaServiceTests
    {
        private readonly ServerFixture fixture;

        public SambaServiceTests(ServerFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void SignInLoadsTheSessionAndTokensValidate()
        {
            // Validate(true, null) signs in with the stored credentials, and afterwards
            // SessionBindings holds the company id and a routing table of service names to URLs
            // under the fixture root.
            SignInAs(Employer);
            var probe = new PayslipsProbe();
            Assert.Equal("OK", probe.Validate(true, null));
            Assert.Equal("c0a80001-0000-4000-8000-000000000001", probe.Bindings.CompanyId);
            Assert.Equal(fixture.Root + "/api/samba-payslip", probe.Bindings.RoutingTable["SambaPayslipsServices"]);

            // The credential sign-in leaves a long token in the user token cache, keyed by the
            // linked account id; a fresh probe given that token validates without using
            // credentials.
            var token = SambaCredentials.Instance.UserToken[probe.LinkedAccountId].LongToken;
            Assert.Equal("OK", new PayslipsProbe().Validate(false, token));
            // A blank token and an unparseable token give different constants, so a missing token
            // can be told apart from a rejected one.
            Assert.Equal(SambaBase.k_TOKEN_NEEDED, new PayslipsProbe().Validate(false, "  "));
            Assert.Equal(SambaBase.k_INVALID_TOKEN, new PayslipsProbe().Validate(false, "not-a-token"));
        }

        [Fact]
        public void IsCompanyOnlyForTheOwnerContact()
        {
            SignInAs(Employer);
            // The same call answers differently by signed-in user: true for the employer, false
            // for the employee.
            Assert.True(new SambaESales().IsCompany().Result);
            SignInAs(Employee);
            Assert.False(new SambaESales().IsCompany().Result);
        }

        [Fact]
        public void SsoUrlAndLinkedAccounts()
        {
            SignInAs(Employer);
            var client = new SambaPayslips();
            // The URL is the fixture root, then the vertical name, then a token query parameter,
            // and ends with the requested path passed through Uri.EscapeDataString, which turns
            // '#' into %23 and '/' into %2F.
            var url = client.GetUrlWithSsoToken(VerticalName.SambaPayslipServices, "#/General/SummaryPage").Result;
            Assert.StartsWith(fixture.Root + "/sso/SambaPayslipServices?token=", url);
            Assert.EndsWith("path=" + Uri.EscapeDataString("#/General/SummaryPage"), url);

            // The employer has exactly two linked accounts: the home one carries the signed-in
            // company id, and the other is matched by company name.
            var accounts = client.GetLinkedAccountsByCompany();
            Assert.Equal(2, accounts.Count);
            Assert.Equal("c0a80001-0000-4000-8000-000000000001", accounts.Single(a => a.Home).CompanyId);
            Assert.Equal("Linked Company SRL", accounts.Single(a => !a.Home).CompanyName);
        }

        [Fact]
        public void CompanyMappingIsCheckedMadeAndGivesAChildToken()
        {
            // This test signs nobody in, so the mapping calls go to the route set on the probe.
            var client = new PayslipsProbe { InternalBaseRoute = fixture.Root };
            const string parent = "c0a80001-0000-4000-8000-000000000001", child = "c0a80001-0000-4000-8000-000000000002";
            // A new client id on each run means no mapping exists yet, even though the server's
            // state outlives earlier tests.
            var clientId = Guid.NewGuid().ToString();
            Assert.Equal("NEED_MAPPING", client.VerifyMapping(parent, clientId));
            // While the mapping is missing, GetToken throws, and the message carries the HTTP 404
            // status.
            Assert.Contains("404", Assert.ThrowsAny<Exception>(() => client.GetToken(parent, clientId)).Message);

            // GenerateMapping takes the mapping as a JSON string and returns the stored record,
            // whose camelCase childCompanyId echoes the child sent.
            var mapping = JObject.Parse(client.GenerateMapping(JsonConvert.SerializeObject(new { ParentCompanyId = parent, ClientId = clientId, ChildCompanyId = child })));
            Assert.Equal(child, (string)mapping["childCompanyId"]);
            Assert.Equal("OK", client.VerifyMapping(parent, clientId));

            // The token comes back bare rather than as a quoted JSON string, so it goes straight
            // into Validate, which then binds the session to the child company.
            var token = client.GetToken(parent, clientId);
            Assert.DoesNotContain("\"", token);
            Assert.Equal("OK", client.Validate(false, token));
            Assert.Equal(child, client.Bindings.CompanyId);
        }

        [Fact]
        public void UploadDocumentsSendsTheZipAndMetadata()
        {
            SignInAs(Employer);
            // Each upload test zips into a fresh temp folder, because Zip always writes the same
            // file name.
            var dir = TempDir();
            var zip = Zip(dir, "e1.pdf", "e2.pdf");
            // Each metadata entry pairs an employee id with the name of the zip entry that holds
            // that employee's payslip.
            var json = JsonConvert.SerializeObject(new[] { new { EmployeeId = "emp-1", PayrollFileName = "e1.pdf" }, new { EmployeeId = "emp-2", PayrollFileName = "e2.pdf" } });

            // The upload report comes back as JSON and is read into the V2 response DTO.
            var result = JsonConvert.DeserializeObject<UploadEmployeeDocumentResponseV2Dto>(new SambaPayslips().UploadDocuments(json, zip));

            Assert.Equal(2, result.Success);
            Assert.Equal(new[] { "emp-1", "emp-2" }, result.Employees.Select(e => e.Employee.EmployeeId));
            Assert.All(result.Employees.SelectMany(e => e.Processes), p => Assert.Equal("Success", p.Status));
            // The first employee's process entries come in order: find-or-create first, then
            // upload, and the texts are compared exactly.
            Assert.Equal("Employee find or create was successful.", result.Employees[0].Processes[0].ProcessName);
            Assert.Equal("Upload was a success ", result.Employees[0].Processes[1].ProcessName);
            // Counting only these two ids in the shared payslips collection shows one stored
            // record for each employee.
            Assert.Equal(2, fixture.Server.State.Items("payslips").Count(p => (string)p["employeeId"] == "emp-1" || (string)p["employeeId"] == "emp-2"));
        }

        [Fact]
        public void UploadDocumentsV2SendsOneEmployeeAtATime()
        {
            SignInAs(Employer);
            var zip = Zip(TempDir(), "v2-a.pdf", "v2-b.pdf");
            var json = JsonConvert.SerializeObject(new[] { new { EmployeeId = "v2-a", PayrollFileName = "v2-a.pdf" }, new { EmployeeId = "v2-b", PayrollFileName = "v2-b.pdf" } });
            // UploadDocumentsV2 writes a running total into this ref float; the test only needs it
            // to reach at least 100 by the end.
            float total = 0;

            var result = JsonConvert.DeserializeObject<UploadEmployeeDocumentResponseV2Dto>(new SambaPayslips().UploadDocumentsV2(json, zip, ref total));

            Assert.Equal(2, result.Success);
            Assert.Equal(0, result.Fails);
            Assert.True(total >= 100);
            // The v2- prefix keeps other tests' records out, and the stored order matches the
            // input order, one employee after the other.
            var stored = fixture.Server.State.Items("payslips").Where(p => ((string)p["employeeId"]).StartsWith("v2-")).ToList();
            Assert.Equal(new[] { "v2-a.pdf", "v2-b.pdf" }, stored.Select(p => (string)p["fileName"]));
        }

        [Fact]
        public void UploadDocumentsV3RetriesAnEmployeeTheServiceRefused()
        {
            // The stand-in takes 5 saves of a company in 2 seconds: one of the group of six is refused (429) and retried.
            Assert.Equal(5, (int)fixture.Server.State.Seed["payslipSaveLimit"]["count"]);
            SignInAs(Employer);
            var names = Enumerable.Range(1, 6).Select(i => "v3-" + i).ToArray();
            var zip = Zip(TempDir(), names.Select(n => n + ".pdf").ToArray());
            var json = JsonConvert.SerializeObject(names.Select(n => new { EmployeeId = n, PayrollFileName = n + ".pdf" }));
            float total = 0;
            bool success = false;
            string employees = null;

            // UploadDocumentsV3 fills three ref outputs: the running total, an overall success
            // flag and a comma-separated list of the employee ids it handled.
            var result = JsonConvert.DeserializeObject<UploadEmployeeDocumentResponseV2Dto>(new SambaPayslips().UploadDocumentsV3(json, zip, ref total, ref success, ref employees));

            Assert.Equal(6, result.Success);
            Assert.True(success);
            // The id list can come back in any order, so it is sorted before comparing; a plain
            // string sort works because the suffixes 1 to 6 are single digits.
            Assert.Equal(names, employees.Split(',').OrderBy(n => n));
            Assert.All(result.Employees, e => Assert.Equal(3, e.Processes.Count)); // with signature: find or create, upload, sign reminder
            // All six stored records have signatureRequested set, so the retried employee's save
            // kept the signature request as well.
            Assert.Equal(6, fixture.Server.State.Items("payslips").Count(p => ((string)p["employeeId"]).StartsWith("v3-") && (bool)p["signatureRequested"]));
        }

        [Fact]
        public void UploadDocumentsV3CountsAnEmployeeRefusedOnEveryTry()
        {
            SignInAs(Employer);
            var zip = Zip(TempDir(), "v3-refused.pdf");
            var json = JsonConvert.SerializeObject(new[] { new { EmployeeId = "v3-refused", PayrollFileName = "v3-refused.pdf" } });
            float total = 0;
            bool success = false;
            string employees = null;
            // The seed token is the server's live state, so setting count to 0 takes effect at
            // once; the finally block puts 5 back so later tests see the usual limit.
            var limit = fixture.Server.State.Seed["payslipSaveLimit"];
            limit["count"] = 0; // the service refuses every save (429)
            string reply;
            try
            {
                reply = new SambaPayslips().UploadDocumentsV3(json, zip, ref total, ref success, ref employees);
            }
            finally
            {
                limit["count"] = 5;
            }

            var result = JsonConvert.DeserializeObject<UploadEmployeeDocumentResponseV2Dto>(reply);
            // When every try is refused, the one employee counts as a fail but still appears in
            // the employees output, with a single Fail process whose error mentions 429.
            Assert.Equal((0, 1), (result.Success, result.Fails));
            Assert.Equal("v3-refused", employees);
            var process = result.Employees.Single().Processes.Single();
            Assert.Equal("Fail", process.Status);
            Assert.Contains("429", process.ErrorMessage);
        }

        [Fact]
        public void IndexMigration()
        {
            SignInAs(Employer);
            var client = new SambaPayslips();
            // Wait blocks until the migration has finished, so IsIndexMigrated reads the state
            // that follows it.
            client.MigrateIndex().Wait();
            Assert.True(client.IsIndexMigrated().Result);
            // With a wrong password, IsIndexMigrated answers false instead of throwing.
            SignInAs(Employer, "wrong");
            Assert.False(new SambaPayslips().IsIndexMigrated().Result);
        }

        [Fact]
        public void SetFolderPermissionsGivesARole()
        {
            var company = "c0a80001-0000-4000-8000-000000000001";
            var employees = fixture.Server.State.Items("employees");
            // Both employees are added inside one lock on the list, so any code that locks the
            // same list sees both or neither.
            lock (employees)
            {
                employees.Add(new JObject { ["id"] = "perm-owner", ["companyId"] = company });
                employees.Add(new JObject { ["id"] = "perm-reviewer", ["companyId"] = company });
            }
            SignInAs(Employer);
            var client = new SambaPayslips();

            client.SetFolderPermissions("perm-owner", "perm-reviewer", DocumentManagementSystemAccessRole.Reviewer);
            // The role is stored as the enum's integer, and Reviewer is expected as 2.
            Assert.Equal(2, (int)fixture.Server.State.Items("folderPermissions").Single(p => (string)p["ownerEmployeeId"] == "perm-owner")["role"]);
            // An unknown reviewer id makes the server answer 404, which shows up in the thrown
            // exception's message.
            Assert.Contains("404", Assert.ThrowsAny<Exception>(() => client.SetFolderPermissions("perm-owner", "nobody", DocumentManagementSystemAccessRole.Owner)).Message);
        }

        [Fact]
        public void CompanyTaxIdAndCanSign()
        {
            SignInAs(Employer);
            // The payslips and e-financial clients return the same tax id for the signed-in
            // company.
            Assert.Equal("30-71234567-1", new SambaPayslips().GetCompanyTaxId());
            Assert.Equal("30-71234567-1", new SambaEFinancial().GetCompanyTaxId());
            // CanSign follows the signed-in user: true for the employer, false for the viewer.
            Assert.True(new SambaPayslips().CanSign());
            SignInAs(Viewer);
            Assert.False(new SambaPayslips().CanSign());
        }

        [Fact]
        public void ESalesLoadsAndSaleOrders()
        {
            SignInAs(Employer);
            var client = new SambaESales();
            var customer = JsonConvert.SerializeObject(new[] { new { Code = "CUS-1", Name = "Cliente Uno", Email = "uno@example.com" } });

            // Inserting one customer sends one registration mail.
            Assert.Equal(1, (int)JObject.Parse(client.UploadData(SambaESalesUrl.CustomerBulkload, SambaESales.UploadMethods.Insert, customer))["RegistrationMailsSent"]);
            // The update passes false as the extra argument and reports one processed row with no
            // registration mail.
            var update = JObject.Parse(client.UploadData(SambaESalesUrl.CustomerBulkload, SambaESales.UploadMethods.Update, customer, false));
            Assert.Equal(1, (int)update["Processed"]);
            Assert.Equal(0, (int)update["RegistrationMailsSent"]);
            Assert.Equal(1, (int)JObject.Parse(client.UploadData(SambaESalesUrl.CustomerBulkload, SambaESales.UploadMethods.Delete, customer))["Processed"]);
            var address = JsonConvert.SerializeObject(new[] { new { Code = "ADR-1", Street = "Florida 100" } });
            // The address is inserted first, so the delete that follows has a row to process.
            client.UploadData(SambaESalesUrl.ShippingAddressBulkLoad, SambaESales.UploadMethods.Insert, address);
            Assert.Equal(1, (int)JObject.Parse(client.UploadData(SambaESalesUrl.ShippingAddressBulkLoad, SambaESales.UploadMethods.Delete, address))["Processed"]);

            // Exactly one draft order exists, and its number is read from the reply array.
            Assert.Equal(1002, (int)JArray.Parse(client.GetSaleOrdersByStatus(SambaESalesUrl.Draft)).Single()["number"]);
            // Once the single pending order gets an external number, its status becomes Processed
            // and the pending list comes back empty.
            var pending = JArray.Parse(client.GetSaleOrders()).Single();
            var processed = JObject.Parse(client.UpdateSaleOrderStatus((string)pending["id"], "{\"ExternalNumber\":\"F-0001\"}"));
            Assert.Equal("Processed", (string)processed["status"]);
            Assert.Empty(JArray.Parse(client.GetSaleOrders()));
        }

        [Fact]
        public void EFinancialAnalysisUploadAndDelete()
        {
            SignInAs(Employer);
            var client = new SambaEFinancial();
            var id = Guid.NewGuid();

            // The header is created first with a chosen id, and the detail rows point back to it
            // through FinancialAnalysisId.
            var header = JObject.Parse(client.UploadFinancialAnalysisHeader(JsonConvert.SerializeObject(new { Id = id, Period = "2024-12", Description = "Cierre" })));
            Assert.Equal(id.ToString(), (string)header["id"]);
            // Added counts the detail rows stored, two here.
            Assert.Equal(2, (int)JObject.Parse(client.UploadFinancialAnalysisDetails(JsonConvert.SerializeObject(new[] { new { FinancialAnalysisId = id, Account = "1.1", Amount = 10 }, new { FinancialAnalysisId = id, Account = "1.2", Amount = 20 } })))["Added"]);
            // The details are deleted before the analysis itself, and the server then holds no
            // detail rows for this id.
            Assert.Equal("OK", client.DeleteFinancialAnalysisDetails(id));
            Assert.Empty(fixture.Server.State.Items("financialAnalysisDetails").Where(d => (string)d["analysisId"] == id.ToString()));
            Assert.Equal("OK", client.DeleteFinancialAnalysis(id));
        }
    }
}
