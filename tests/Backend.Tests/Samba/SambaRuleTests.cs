/*
 * Checks three edges of the Samba client library. Zip uploads match payroll file names exactly and
 * report failures row by row, the client built with UseProxy reaches a host the system proxy does
 * not cover directly, and eFinancial failures come back as text starting with "ERROR: ".
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using MelvaBex.SambaClientInterface;
using MelvaBex.SambaClientInterface.Dtos;
using Newtonsoft.Json;
using Xunit;
using static Backend.Tests.Samba.SambaTestKit;

namespace Backend.Tests.Samba
{
    [Collection("server")]
    public class SambaRuleTests
    {
        [Fact]
        public void UploadMatchesZipEntriesByExactNameAndTranslatesTheStatuses()
        {
            SignInAs(Employer);
            // The zip holds only r-a.pdf, so it has one file that every row below names in some
            // form.
            var zip = Zip(TempDir(), "r-a.pdf");
            // Row one names the file exactly, row two uses different letter case, and row three
            // has an empty employee id.
            var json = JsonConvert.SerializeObject(new[]
            {
                new { EmployeeId = "r-a", PayrollFileName = "r-a.pdf" },
                new { EmployeeId = "r-b", PayrollFileName = "R-A.pdf" },
                new { EmployeeId = "", PayrollFileName = "r-a.pdf" },
            });
            float total = 0;

            // total is passed by reference and is not asserted on here.
            var result = JsonConvert.DeserializeObject<UploadEmployeeDocumentResponseV2Dto>(new SambaPayslips().UploadDocumentsV2(json, zip, ref total));

            // Only the exact-case row succeeds: the upload matches names case-sensitively and
            // rejects an empty employee id.
            Assert.Equal(1, result.Success);
            Assert.Equal(2, result.Fails);
            // For the second employee the failure is in the second process, after the first one
            // ran.
            var missing = result.Employees[1].Processes[1];
            Assert.Equal("Fail", missing.Status);
            Assert.Equal("Value cannot be null.: the content holds no file named 'R-A.pdf'", missing.ErrorMessage);
            // The empty id fails at the very first process, the employee step, with a
            // null-or-empty argument message.
            var noEmployee = result.Employees[2].Processes[0];
            Assert.Equal("There is an issue found or creating the employee.", noEmployee.ProcessName);
            Assert.Equal("Argument cannot be null or empty.: employeeId", noEmployee.ErrorMessage);
        }

        [Fact]
        public void UseProxyWithNoSystemProxyForTheTargetGoesDirect()
        {
            // Port 0 lets the system choose a free port, which LocalEndpoint then reports.
            var listener = TcpListener.Create(0);
            listener.Start();
            try
            {
                // By the machine's name: a loopback address would bypass any proxy anyway.
                var uri = new Uri("http://" + Dns.GetHostName() + ":" + ((IPEndPoint)listener.LocalEndpoint).Port + "/ping");
                using (var client = new PayslipsProbe { UseProxy = true }.Client(uri))
                {
                    // The request is started before the connection is accepted, so it waits for
                    // the listener.
                    var reply = client.GetAsync(uri);
                    using (var socket = listener.AcceptTcpClient())
                    using (var stream = socket.GetStream())
                    {
                        // A direct request sends the origin-form line "GET /ping". A request sent
                        // through an HTTP proxy would carry the absolute URI instead.
                        var requestLine = new StreamReader(stream).ReadLine();
                        // A minimal 200 reply that closes the connection lets the pending request
                        // finish.
                        var ok = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                        stream.Write(ok, 0, ok.Length);
                        Assert.Equal("GET /ping HTTP/1.1", requestLine);
                    }
                    Assert.True(reply.Result.IsSuccessStatusCode);
                }
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void EFinancialFailuresComeBackAsErrorText()
        {
            SignInAs(Employer);
            var client = new SambaEFinancial();
            var unknown = Guid.NewGuid();
            // Unknown ids make each call return text starting with "ERROR: " instead of throwing.
            Assert.StartsWith("ERROR: ", client.UploadFinancialAnalysisDetails(JsonConvert.SerializeObject(new[] { new { FinancialAnalysisId = unknown } })));
            Assert.StartsWith("ERROR: ", client.DeleteFinancialAnalysisDetails(unknown));
            Assert.StartsWith("ERROR: ", client.DeleteFinancialAnalysis(unknown));
            // After SignInAs with "wrong", a fresh client's header upload also comes back as
            // "ERROR: " text.
            SignInAs(Employer, "wrong");
            Assert.StartsWith("ERROR: ", new SambaEFinancial().UploadFinancialAnalysisHeader("{}"));
        }
    }
}
