/*
 * Runs the payslip model's jobs against the shared ServerFixture, then reads the server's State to
 * check what each job left there. Most tests follow the same path: sign in through RecibosTestKit,
 * register a certificate with a status call, download it, store a uniquely named PDF, and then
 * download, sign, upload and publish. The checks look at the stored document's name, status and
 * content, the verified signature and its box, and the notes, notifications, operations and sign
 * files the jobs write. Each test deletes the temporary files it leaves behind.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Backend.Tests.EncodeTests;
using Encode;
using Encode.PKCS;
using Encode.PayslipsAPI.Enumerations;
using Encode.Utilities;
using MelvaBex.SambaClientInterface.PKCS;
using Newtonsoft.Json.Linq;
using Xunit;
using static Backend.Tests.Recibos.RecibosTestKit;

namespace Backend.Tests.Recibos
{
    /// <summary>The model's work in each job, called as MainController joins it, against the stand-in server.</summary>
    [Collection("server")]
    public class RecibosJobTests
    {
        /// <summary>
        /// Server whose State the tests both seed and inspect. The "server" collection makes xUnit
        /// run these tests one at a time with the other tests that share it.
        /// </summary>
        private readonly ServerFixture server;

        public RecibosJobTests(ServerFixture server) => this.server = server;

        [Fact]
        public async Task EmployeeSignsAPayslip_WithCommentNotificationAndConflictRename()
        {
            var model = SignIn(server, Employee);
            var (pkcs12, certificate) = Pfx("CN=Juan Worker, C=AR", DateTime.UtcNow.AddYears(1), "Secret-1");
            // Records a CLOSED file-schema certificate holding these PKCS#12 bytes.
            // DownloadCertificate then fetches it, and the password set after it must match the
            // one Pfx built the PKCS#12 with.
            await model.UpdateCertificateStatus("CLOSED", "Certificate Generated", pkcs12, DateTime.Now.AddYears(1), (int)CertificateSchemaType.File);
            model.DownloadCertificate();
            model.certificatePassword = "Secret-1";

            // The random eight-hex-digit suffix keeps names apart from other tests' documents in
            // the same server state.
            var name = "recibo-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var (folder, document) = Store(server, name + ".pdf");
            // A second document that already carries the signed S_ name in the same folder makes
            // that name taken, so the upload has to choose another one.
            Store(server, "S_" + name + ".pdf", folder: folder);
            model.ContainerId = folder;
            model.DocumentId = document;
            model.DisagreementComment = "The hours are wrong";
            await model.DownloadDocument();
            // DownloadDocument aims PdfTargetPath at the temp folder plus the S_ prefix and the
            // stored name; this is where SignDocument writes the signed copy.
            Assert.Equal(Path.Combine(Path.GetTempPath(), "S_" + name + ".pdf"), model.PdfTargetPath);
            model.SignDocument();
            // The comment and notification jobs run after signing and around the upload, in the
            // same order the jobs are joined.
            await model.UploadDocumentComment();
            await model.UploadDocument();
            await model.SendEmailNotification();

            var stored = Stored(server, document);
            // S_<name>.pdf was already in the folder, so the upload stored the document as
            // S_<name>1.pdf and set its status to S.
            Assert.Equal("S_" + name + "1.pdf", (string)stored["name"]);
            Assert.Equal("S", (string)stored["status"]);
            // AssertSignedBy fails unless the embedded signature verifies against this
            // certificate. It returns the signature field's /Rect, and box[0] is that rectangle's
            // left edge.
            var box = AssertSignedBy(Convert.FromBase64String((string)stored["content"]), certificate);
            Assert.Equal(340, box[0]);
            Assert.Contains(server.Server.State.Items("notes"), n => (string)n["EntityId"] == document && (string)n["NoteData"] == "The hours are wrong" && (string)n["CreatedByProduct"] == "SaMBa");
            Assert.Contains(server.Server.State.Items("notifications"), n => (string)n["employeeId"] == EmployeeId);
            // Once the jobs finish, the model clears PdfTargetPath to an empty string.
            Assert.Equal("", model.PdfTargetPath);
            // The download kept the original name and the signed copy got the renamed one, so both
            // files are removed from the temp folder.
            File.Delete(Path.Combine(Path.GetTempPath(), name + ".pdf"));
            File.Delete(Path.Combine(Path.GetTempPath(), "S_" + name + "1.pdf"));
        }

        [Fact]
        public async Task UnsignedUpload_PutsTheDownloadBackUnderItsName()
        {
            var model = SignIn(server, Employee);
            // These exact bytes are stored, and the test expects to get them back unchanged.
            var original = Samba.SambaTestKit.Pdf();
            var (folder, document) = Store(server, "U_unsigned-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".pdf", original);
            var before = (string)Stored(server, document)["modifiedDate"];
            model.ContainerId = folder;
            model.DocumentId = document;
            await model.DownloadDocument();
            // The download is written to the temp folder under the document's stored name.
            var download = Path.Combine(Path.GetTempPath(), (string)Stored(server, document)["name"]);
            Assert.Equal(original, File.ReadAllBytes(download));

            // Sends the downloaded file back unsigned, under the same name.
            await model.UploadUnsignedDocument();

            var stored = Stored(server, document);
            Assert.Equal(original, Convert.FromBase64String((string)stored["content"]));
            // The content is unchanged but modifiedDate moved, which shows the server really
            // received a write.
            Assert.NotEqual(before, (string)stored["modifiedDate"]);
            Assert.Equal("", model.PdfTargetPath);
            File.Delete(download);
        }

        [Fact]
        public async Task EmployerSignsAndPublishes_WithTheCompanyCertificate()
        {
            var model = SignIn(server, Employer);
            var (pkcs12, certificate) = Pfx("CN=Ana Owner, O=Example Company SA, C=AR", DateTime.UtcNow.AddYears(1), "Secret-2");
            // One base path: the model adds .cer for a token certificate and .pfx for a file
            // certificate.
            var certificateFile = Path.Combine(Path.GetTempPath(), "PayslipCertificate");
            // With the token schema only the DER certificate is registered, and
            // DownloadCertificateCompany writes exactly those bytes to the .cer file.
            await model.UpdateCertificateEmployerStatus("CLOSED", "Token", certificate.GetRawCertData(), DateTime.Now.AddYears(1), (int)CertificateSchemaType.Token);
            model.DownloadCertificateCompany();
            Assert.Equal(certificate.GetRawCertData(), File.ReadAllBytes(certificateFile + ".cer"));
            // Re-registering with the file schema replaces the status; the next download writes
            // the PKCS#12 to the .pfx file. The asserts after it show the company status reports
            // the latest schema and state.
            await model.UpdateCertificateEmployerStatus("CLOSED", "Certificate Generated", pkcs12, DateTime.Now.AddYears(1), (int)CertificateSchemaType.File);
            model.DownloadCertificateCompany();
            Assert.Equal(pkcs12, File.ReadAllBytes(certificateFile + ".pfx"));
            Assert.Equal("FILE", model.CertificateRequestStatusCompany.CertificateSchema.Code);
            Assert.Equal("CLOSED", model.CertificateRequestStatusCompany.CertificateStatus.Code);
            model.certificatePassword = "Secret-2";

            var (folder, document) = Store(server, "U_employer-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".pdf");
            // The DMS variants take the folder and document as arguments instead of reading
            // ContainerId and DocumentId.
            await model.DownloadDocumentDMSAsync(folder, document);
            model.SignDocumentEmployer(false);
            await model.UploadDocumentDMSAsync(folder, document);
            // The document's metadata is fetched first and handed to the publish call. The stored
            // status stays U afterwards.
            await model.PublishUpdateDocumentEmployerAsync(await model.GetDocumentMetadataEmployerAsync(folder, document), document);

            var stored = Stored(server, document);
            Assert.Equal("U", (string)stored["status"]);
            // Equal with precision 1 compares the box's left edge after rounding both values to
            // one decimal place.
            Assert.Equal(642.5, AssertSignedBy(Convert.FromBase64String((string)stored["content"]), certificate)[0], 1);
            File.Delete(Path.Combine(Path.GetTempPath(), (string)stored["name"]));
            File.Delete(certificateFile + ".cer");
            File.Delete(certificateFile + ".pfx");
        }

        [Fact]
        public async Task EmployerSignsABatch_AndKeepsTheOperationUpToDate()
        {
            var model = SignIn(server, Employer);
            var (pkcs12, certificate) = Pfx("CN=Ana Owner, C=AR", DateTime.UtcNow.AddYears(1), "Secret-4");
            await model.UpdateCertificateEmployerStatus("CLOSED", "Certificate Generated", pkcs12, DateTime.Now.AddYears(1), (int)CertificateSchemaType.File);
            model.DownloadCertificateCompany();
            model.certificatePassword = "Secret-4";
            var operationId = Guid.NewGuid();
            var signed = Store(server, "U_batch-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".pdf");
            var missing = Guid.NewGuid().ToString();
            var state = server.Server.State;
            // The operation is seeded with its id in "N" format (no hyphens), as Queued with
            // progress 0.
            state.Items("operations").Add(new JObject { ["id"] = operationId.ToString("N"), ["companyId"] = "c0a80001-0000-4000-8000-000000000001", ["status"] = "Queued", ["progress"] = 0 });
            // The first process carries upper-cased ids and the layout flag; the second points at
            // a document that does not exist.
            state.Items("documentSignProcesses").Add(new JObject { ["operationId"] = operationId.ToString(), ["folderId"] = signed.Folder.ToUpper(), ["documentId"] = signed.Document.ToUpper(), ["isPatagonia"] = true });
            state.Items("documentSignProcesses").Add(new JObject { ["operationId"] = operationId.ToString(), ["folderId"] = signed.Folder, ["documentId"] = missing });

            var processes = await model.DocumentSignProcessByOperationIdAsync(operationId);
            var operation = await model.GetOperationAsync(operationId);
            Assert.Equal(OperationStatus.Queued.GetText(), operation.Status);
            operation.Status = OperationStatus.Executing.GetText();
            // Metadata is the process count in five digits plus a semicolon: two processes give
            // "00002;".
            operation.Metadata = processes.Count().ToString("D5") + ";";
            await model.UpdateOperationAsync(operationId, operation);

            var first = processes[0];
            // The ids are lower-cased back, so they match the lower-case GUIDs under which Store
            // saved the document.
            await model.DownloadDocumentDMSAsync(first.FolderId.ToLower(), first.DocumentId.ToLower());
            model.SignDocumentEmployer(first.IsPatagonia);
            await model.UploadDocumentDMSAsync(first.FolderId.ToLower(), first.DocumentId.ToLower());
            var storage = await model.GetDocumentMetadataEmployerAsync(first.FolderId.ToLower(), first.DocumentId.ToLower());
            operation = await model.PublishUpdateDocumentEmployerByOperationIdAsync(storage, first.DocumentId.ToLower(), operationId);
            // One of the two processes is done, so progress is 50. The metadata comes back wrapped
            // in quotes.
            Assert.Equal(50, operation.Progress);
            Assert.Equal("\"00002;\"", operation.Metadata);
            Assert.Equal(680.3, AssertSignedBy(Convert.FromBase64String((string)Stored(server, signed.Document)["content"]), certificate)[0], 1);

            // Downloading the missing document fails with an HttpRequestException, which is the
            // case that sends the operation to Failed.
            await Assert.ThrowsAsync<HttpRequestException>(() => model.DownloadDocumentDMSAsync(processes[1].FolderId, processes[1].DocumentId));
            operation = await model.GetOperationAsync(operationId);
            operation.Status = OperationStatus.Failed.GetText();
            // The failed document's id goes after the count, and the update returns it quoted
            // while the server record shows Failed.
            operation.Metadata = "00002;" + missing;
            operation = await model.UpdateOperationAsync(operationId, operation);
            Assert.Equal("Failed", (string)state.Items("operations").Single(o => (string)o["id"] == operationId.ToString("N"))["status"]);
            Assert.Equal("\"00002;" + missing + "\"", operation.Metadata);
            File.Delete(Path.Combine(Path.GetTempPath(), (string)Stored(server, signed.Document)["name"]));
        }

        [Fact]
        public async Task EmployeeSignsAFile_AndMarksItSigned()
        {
            var model = SignIn(server, Employee);
            var (pkcs12, certificate) = Pfx("CN=Juan Worker, C=AR", DateTime.UtcNow.AddYears(1), "Secret-5");
            await model.UpdateCertificateStatus("CLOSED", "Certificate Generated", pkcs12, DateTime.Now.AddYears(1), (int)CertificateSchemaType.File);
            model.DownloadCertificate();
            model.certificatePassword = "Secret-5";
            var (folder, document) = Store(server, "contract-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".pdf");
            // A sign-file record for this employee, which PublishUpdateFileEmployeeAsync looks up
            // by FileId.
            var file = new JObject { ["id"] = Guid.NewGuid().ToString(), ["companyId"] = "c0a80001-0000-4000-8000-000000000001", ["employeeId"] = EmployeeId };
            server.Server.State.Items("signFiles").Add(file);
            model.ContainerId = folder;
            model.DocumentId = document;
            model.FileId = (string)file["id"];

            await model.DownloadDocumentDMSAsync(model.ContainerId, model.DocumentId);
            model.SignFile();
            await model.UploadDocumentDMSAsync(model.ContainerId, model.DocumentId);
            await model.PublishUpdateFileEmployeeAsync(model.FileId);

            // The test reads the same JObject it put into the State, so the server set signed on
            // that record in place.
            Assert.True((bool)file["signed"]);
            var stored = Stored(server, document);
            // A file signature puts the box's left edge at 842 - 120 - 10 = 712.
            Assert.Equal(842 - 120 - 10, AssertSignedBy(Convert.FromBase64String((string)stored["content"]), certificate)[0]);
            File.Delete(Path.Combine(Path.GetTempPath(), (string)stored["name"]));
        }

        [Fact]
        public async Task CertificateRequestAndGeneration_KeepTheEmployeesStatus()
        {
            var model = SignIn(server, Employee);
            var statuses = server.Server.State.Items("certificateStatuses");
            // With every status of this employee removed under the list's lock,
            // DownloadCertificate finds none and reports schema 0 with PENDING.
            lock (statuses)
                statuses.Where(st => (string)st["EmployeeId"] == EmployeeId).ToList().ForEach(st => st.Remove());
            model.DownloadCertificate();
            Assert.Equal((0, "PENDING"), (model.CertificateRequestStatus.CertificateSchema.Id, model.CertificateRequestStatus.CertificateStatus.Code));
            // Loads the company and employee from the server together with their Encode data,
            // which the subscription below draws on.
            model.SetCompany();
            model.SetCompanyEncode();
            model.SetEmployeeEncode();
            // The masked CUIT and CUIL lose their dashes, giving the digit strings that the Encode
            // repository calls take.
            var cuit = model.Company.CompanyDetails.NationalIdentitiesExpanded.First(x => x.Kind.Id == "AR-CUIT").Masked.Replace("-", "");
            var cuil = model.Employee.PrimaryContactExpanded.NationalIdentitiesExpanded.First(x => x.Kind.Id == "AR-CUIL").Masked.Replace("-", "");
            var subscription = EncodeSamples.Subscription(long.Parse(cuil), cuit);
            subscription.Subscriber.Sexo = model.EmployeeEncode.Gender;
            subscription.Company.Locality = int.Parse(model.CompanyEncode.CityId);
            subscription.Company.StateProvinceId = int.Parse(model.CompanyEncode.ProvinceId);
            var repo = new EncodeRepository();
            // Send returns the request id, which the distinguished-name and certificate calls
            // below use.
            var requestId = EncodeSamples.Send(repo, subscription);
            var distinguishedName = HelperMethods.DistiguishedNameDataTableToString(repo.GetDistinguishedName(cuil, cuit, requestId));
            var keys = PKCS10Generator.AsymentricCipherKeyPairGenerator(2048);
            // Builds a PKCS#10 request from the repository's distinguished name and a new 2048-bit
            // key pair, then uploads it for that CUIL and CUIT.
            repo.UploadRequest(cuil, cuit, "EMP", PKCS10Generator.GenerateRequest(distinguishedName, EncodeSamples.Provider, EncodeSamples.ConfigBits, keys), "B");
            // This status call carries no PKCS#12, only the IN_PROGRESS state, which the model
            // then reflects.
            await model.UpdateCertificateStatus("IN_PROGRESS", "Certificate request send and waiting for approval", (int)CertificateSchemaType.WebService);
            Assert.Equal("IN_PROGRESS", model.CertificateRequestStatus.CertificateStatus.Code);

            var cer = Org.BouncyCastle.Utilities.Strings.ToUtf8ByteArray(repo.GetMovilCertificate(cuil, cuit, "EMP", requestId));
            var pkcs12 = PKCS12.GeneratePkcs12("Secret-3", new X509Certificate(cer));
            // The expiry recorded on the server is read from the generated certificate itself.
            var expiry = DateTime.Parse(new X509Certificate(pkcs12, "Secret-3").GetExpirationDateString());
            await model.UpdateCertificateStatus("CLOSED", "Certificate Generated", pkcs12, expiry, (int)CertificateSchemaType.WebService);
            var dir = TempDir();
            PKCS12.GeneratePFX(pkcs12, Path.Combine(dir, "SignPersonalInformation.pfx"));
            HelperMethods.SaveCertificate(cer, Path.Combine(dir, "PersonalCertificate.cer"));
            var pfx = new X509Certificate2(Path.Combine(dir, "SignPersonalInformation.pfx"), "Secret-3");
            Assert.True(pfx.HasPrivateKey);
            // Equal thumbprints show the PFX holds the same certificate as the saved .cer file.
            Assert.Equal(new X509Certificate2(Path.Combine(dir, "PersonalCertificate.cer")).Thumbprint, pfx.Thumbprint);
            // The subject may name the serial-number attribute by its OID, so that form is
            // rewritten before the CUIL check.
            Assert.Contains("SERIALNUMBER=CUIL " + cuil, pfx.Subject.Replace("OID.2.5.4.5", "SERIALNUMBER"));

            model.DownloadCertificate();
            // After the CLOSED web-service status, DownloadCertificate writes the same PKCS#12
            // bytes to PayslipCertificate.pfx in the temp folder.
            Assert.Equal(pkcs12, File.ReadAllBytes(Path.Combine(Path.GetTempPath(), "PayslipCertificate.pfx")));
            Assert.Equal("CLOSED", model.CertificateRequestStatus.CertificateStatus.Code);
            Assert.Equal((int)CertificateSchemaType.WebService, model.CertificateRequestStatus.CertificateSchema.Id);
            Assert.False(model.CertificateRequestStatus.Expired);
            File.Delete(Path.Combine(Path.GetTempPath(), "PayslipCertificate.pfx"));
        }
    }
}
