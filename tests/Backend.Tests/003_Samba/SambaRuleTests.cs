using System;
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
            var zip = Zip(TempDir(), "r-a.pdf");
            var json = JsonConvert.SerializeObject(new[]
            {
                new { EmployeeId = "r-a", PayrollFileName = "r-a.pdf" },
                new { EmployeeId = "r-b", PayrollFileName = "R-A.pdf" },
                new { EmployeeId = "", PayrollFileName = "r-a.pdf" },
            });
            float total = 0;

            var result = JsonConvert.DeserializeObject<UploadEmployeeDocumentResponseV2Dto>(new SambaPayslips().UploadDocumentsV2(json, zip, ref total));

            Assert.Equal(1, result.Success);
            Assert.Equal(2, result.Fails);
            var missing = result.Employees[1].Processes[1];
            Assert.Equal("Fail", missing.Status);
            Assert.Equal("Value cannot be null.: the content holds no file named 'R-A.pdf'", missing.ErrorMessage);
            var noEmployee = result.Employees[2].Processes[0];
            Assert.Equal("There is an issue found or creating the employee.", noEmployee.ProcessName);
            Assert.Equal("Argument cannot be null or empty.: employeeId", noEmployee.ErrorMessage);
        }

        [Fact]
        public void EFinancialFailuresComeBackAsErrorText()
        {
            SignInAs(Employer);
            var client = new SambaEFinancial();
            var unknown = Guid.NewGuid();
            Assert.StartsWith("ERROR: ", client.UploadFinancialAnalysisDetails(JsonConvert.SerializeObject(new[] { new { FinancialAnalysisId = unknown } })));
            Assert.StartsWith("ERROR: ", client.DeleteFinancialAnalysisDetails(unknown));
            Assert.StartsWith("ERROR: ", client.DeleteFinancialAnalysis(unknown));
            SignInAs(Employer, "wrong");
            Assert.StartsWith("ERROR: ", new SambaEFinancial().UploadFinancialAnalysisHeader("{}"));
        }
    }
}
