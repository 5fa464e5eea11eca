/*
 * Checks the rules the payslip model and MainController keep at the edges of their jobs. An
 * expired certificate stops signing, the signature box moves with the disagreement comment and the
 * layout flag, and operation metadata is sent quoted. The certificate subject hint comes from the
 * CUIL, and link payloads that fail to decode give empty requests. The Downloaded helper brings an
 * employee's model to the step just before signing, using the shared ServerFixture state.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Encode.PayslipsAPI;
using Encode.PayslipsAPI.Enumerations;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Security.Certificates;
using RecibosLink;
using RecibosLink.Models;
using Xunit;
using static Backend.Tests.Recibos.RecibosTestKit;

namespace Backend.Tests.Recibos
{
    [Collection("server")]
    public class RecibosRuleTests
    {
        /// <summary>
        /// A single key pair and certificate, generated on first use and shared by every case that
        /// needs a valid one.
        /// </summary>
        private static readonly Lazy<(byte[] Pkcs12, System.Security.Cryptography.X509Certificates.X509Certificate Certificate)> Valid =
            new Lazy<(byte[], System.Security.Cryptography.X509Certificates.X509Certificate)>(() => Pfx("CN=Juan Worker, C=AR", DateTime.UtcNow.AddYears(1), "Secret-6"));

        private readonly ServerFixture server;

        public RecibosRuleTests(ServerFixture server) => this.server = server;

        /// <summary>An employee's model with the payslip downloaded and the certificate given.</summary>
        private async Task<MainModel> Downloaded(byte[] pkcs12, DateTime expiry, string comment = null, bool patagonia = false)
        {
            var model = SignIn(server, Employee);
            await model.UpdateCertificateStatus("CLOSED", "Certificate Generated", pkcs12, expiry, (int)CertificateSchemaType.File);
            model.DownloadCertificate();
            // The password is always Secret-6, so any PKCS#12 passed in must have been built with
            // it.
            model.certificatePassword = "Secret-6";
            (model.ContainerId, model.DocumentId) = Store(server, "rule-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".pdf");
            model.DisagreementComment = comment;
            model.IsPatagonia = patagonia;
            await model.DownloadDocument();
            return model;
        }

        [Fact]
        public async Task AnExpiredCertificateSignsNothing_AndCancelDeletesTheDownload()
        {
            // A notAfter of yesterday gives a certificate that has already expired; the expiry
            // recorded on the server is in the past as well.
            var (pkcs12, _) = Pfx("CN=Juan Worker, C=AR", DateTime.UtcNow.AddDays(-1), "Secret-6");
            var model = await Downloaded(pkcs12, DateTime.Now.AddDays(-1));
            Assert.Throws<CertificateExpiredException>(() => model.SignDocument());
            // Signing throws before anything is written at PdfTargetPath.
            Assert.False(File.Exists(model.PdfTargetPath));

            // Dropping the two-character S_ prefix from PdfTargetPath gives the download's path:
            // for example, <temp>S_rule-ab12cd34.pdf becomes <temp>rule-ab12cd34.pdf.
            var download = Path.Combine(Path.GetTempPath(), model.PdfTargetPath.Substring(Path.GetTempPath().Length + 2));
            Assert.True(File.Exists(download));
            model.DeleteDocument();
            Assert.False(File.Exists(download));
        }

        [Theory]
        [InlineData(null, false, 250, 450)]
        [InlineData(null, true, 195, 532)]
        [InlineData("Not agreed", true, 302, 532)]
        public async Task TheSignatureBoxMovesWithTheCommentAndTheLayout(string comment, bool patagonia, float x, float y)
        {
            var model = await Downloaded(Valid.Value.Pkcs12, DateTime.Now.AddYears(1), comment, patagonia);
            model.SignDocument();
            var box = AssertSignedBy(File.ReadAllBytes(model.PdfTargetPath), Valid.Value.Certificate);
            // The box is 90 by 45 and its top sits y below 595. For x 250 and y 450, the rectangle
            // is [250, 100, 340, 145].
            Assert.Equal(new[] { x, 595 - y - 45, x + 90, 595 - y }, box);
            File.Delete(model.PdfTargetPath);
            model.DeleteDocument();
        }

        [Fact]
        public async Task OperationMetadataIsSentQuoted()
        {
            var model = SignIn(server, Employer);
            var operationId = Guid.NewGuid();
            server.Server.State.Items("operations").Add(new JObject { ["id"] = operationId.ToString("N"), ["companyId"] = "c0a80001-0000-4000-8000-000000000001", ["status"] = "Executing" });

            // A bare value gets wrapped in quotes, an already quoted value is kept as it is, and
            // an empty string stays empty.
            foreach (var (sent, stored) in new[] { ("00003;", "\"00003;\""), ("\"00003\"", "\"00003\""), ("", "") })
            {
                var operation = new OperationV1Dto { Status = "Executing", Metadata = sent };
                Assert.Equal(stored, (await model.UpdateOperationAsync(operationId, operation)).Metadata);
                // The dto that was passed in carries the quoted metadata as well, so the call
                // changes its argument.
                Assert.Equal(stored, operation.Metadata);
            }
        }

        [Fact]
        public void TheSubjectHintIsTheEmployeesCuil_AndNoneWithoutOne()
        {
            var model = SignIn(server, Employee);
            var identities = model.Employee.PrimaryContactExpanded.NationalIdentitiesExpanded;
            model.SetCetificateSubjectNameHint(false);
            Assert.Equal(identities.First(i => i.Kind.Id == "AR-CUIL").Masked.Replace("-", ""), model.CertificateSubjectNameHint);

            // The list is the model's own, so removing the CUIL here is what the next hint call
            // sees.
            identities.RemoveAll(i => i.Kind.Id == "AR-CUIL");
            model.SetCetificateSubjectNameHint(false);
            Assert.Null(model.CertificateSubjectNameHint);
        }

        [Fact]
        public void LinkPayloadsThatDoNotDecodeGiveEmptyRequests()
        {
            // Serializes the payload to JSON, then base64-encodes its UTF-8 bytes, as a link
            // carries it after its prefix.
            string Link(object payload) => Convert.ToBase64String(Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(payload)));

            var request = (SignDocumentRequestDto)Private(typeof(MainController), "ToSignDocumentRequest", "sign:" + Link(new { FolderId = "f", DocumentId = "d", IsPatagonia = true }));
            Assert.Equal(("f", "d", true), (request.FolderId, request.DocumentId, request.IsPatagonia));

            // Text that is not base64, or base64 that is not JSON, gives a request with null
            // fields instead of an exception.
            var broken = (SignDocumentRequestDto)Private(typeof(MainController), "ToSignDocumentRequest", "sign:not base64!");
            Assert.Null(broken.FolderId);
            var notJson = (SignListDocumentRequestDto)Private(typeof(MainController), "ToSignListDocumentRequest", "sign-list:" + Convert.ToBase64String(Encoding.UTF8.GetBytes("{oops")));
            Assert.Null(notJson.OperationId);
        }
    }
}
