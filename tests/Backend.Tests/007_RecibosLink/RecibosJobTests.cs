using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;
using static Backend.Tests.Recibos.RecibosTestKit;

namespace Backend.Tests.Recibos
{
    /// <summary>The model's work in each job, called as MainController joins it, against the stand-in server.</summary>
    [Collection("server")]
    public class RecibosJobTests
    {
        private readonly ServerFixture server;

        public RecibosJobTests(ServerFixture server) => this.server = server;

        [Fact]
        public async Task EmployeeSignsAPayslip_WithCommentNotificationAndConflictRename()
        {
            var model = SignIn(server, Employee);
            var (pkcs12, certificate) = Pfx("CN=Juan Worker, C=AR", DateTime.UtcNow.AddYears(1), "Secret-1");
            await model.UpdateCertificateStatus("CLOSED", "Certificate Generated", pkcs12, DateTime.Now.AddYears(1), 1);
            model.DownloadCertificate();
            model.certificatePassword = "Secret-1";

            var name = "recibo-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var (folder, document) = Store(server, name + ".pdf");
            Store(server, "S_" + name + ".pdf", folder: folder);
            model.ContainerId = folder;
            model.DocumentId = document;
            model.DisagreementComment = "The hours are wrong";
            await model.DownloadDocument();
            Assert.Equal(Path.Combine(Path.GetTempPath(), "S_" + name + ".pdf"), model.PdfTargetPath);
            model.SignDocument();
            await model.UploadDocumentComment();
            await model.UploadDocument();
            await model.SendEmailNotification();

            var stored = Stored(server, document);
            Assert.Equal("S_" + name + "1.pdf", (string)stored["name"]);
            Assert.Equal("S", (string)stored["status"]);
            var box = AssertSignedBy(Convert.FromBase64String((string)stored["content"]), certificate);
            Assert.Equal(340, box[0]);
            Assert.Contains(server.Server.State.Items("notes"), n => (string)n["EntityId"] == document && (string)n["NoteData"] == "The hours are wrong" && (string)n["CreatedByProduct"] == "SaMBa");
            Assert.Contains(server.Server.State.Items("notifications"), n => (string)n["employeeId"] == EmployeeId);
            Assert.Equal("", model.PdfTargetPath);
            File.Delete(Path.Combine(Path.GetTempPath(), name + ".pdf"));
            File.Delete(Path.Combine(Path.GetTempPath(), "S_" + name + "1.pdf"));
        }
    }
}
