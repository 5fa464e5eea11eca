/*
 * Prepares the payslip model as a sign-in leaves it, seeds and reads documents in the
 * ServerFixture's state, builds certificates, and verifies signed PDFs for the Recibos tests.
 * SignIn signs in against the server state, gives the token to AuthorizationSingleton, and then
 * fetches the employee, plus the employer's sign settings, through the model's own HTTP client.
 * Store and Stored write and read the folderDocuments list that the model's download and upload
 * calls work on. Pfx makes the certificates the tests give the model, and AssertSignedBy checks
 * the PDFs that come back.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using CymeDex;
using CymeDex.SecurityServices;
using MelvaBex.SambaClientInterface.PKCS;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities.Encoders;
using RecibosLink;
using RecibosLink.HelperClasses;
using X509V3CertificateGenerator = Org.BouncyCastle.X509.X509V3CertificateGenerator;

namespace Backend.Tests.Recibos
{
    /// <summary>
    /// The model as the controller sets it up after a sign-in (token, session bindings, the employee), the
    /// documents and certificates the tests sign with, and the reading back of a signed PDF. SetEmployee and
    /// SetEmployerSettings show WPF message boxes, so their requests are sent here as they send them.
    /// </summary>
    public static class RecibosTestKit
    {
        /// <summary>
        /// SignIn chooses the password by role: Employer-1 for the employer and Employee-1 for
        /// anyone else.
        /// </summary>
        public const string Employer = "employer@example.com", Employee = "employee@example.com";
        public const string EmployeeId = "e0000000-0000-4000-8000-000000000002";
        /// <summary>
        /// Code page 28591 maps each byte to one character, so string offsets in a decoded PDF
        /// equal byte offsets.
        /// </summary>
        public static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "backend-tests-007");

        static RecibosTestKit()
        {
            // Points RegistryAccessor at a key under Backend.Tests, and wipes the previous run's
            // temporary root once per process.
            RegistryAccessor.RootRegistryKey = @"Software\Backend.Tests\CymeDex";
            if (Directory.Exists(Root))
                Directory.Delete(Root, true);
        }

        public static string TempDir()
        {
            // A random name under Root gives each caller a fresh, empty directory.
            var dir = Path.Combine(Root, Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static MainModel SignIn(ServerFixture server, string user)
        {
            var session = server.Server.State.SignIn(user, user == Employer ? "Employer-1" : "Employee-1");
            AuthorizationSingleton.Instance.Domain = server.Root;
            AuthorizationSingleton.Instance.OverrideToken(session.Token);
            // Sets the session bindings, the token, the user name and the employer flag on the
            // model before any request.
            var model = new MainModel { SessionBindings = SecurityEndpoints.GetSessionBindings(), Token = AuthorizationSingleton.Instance.AuthorizationToken, Username = user, IsEmployerUser = user == Employer };
            using (var http = Client(model))
            {
                // The model's own private URL and filter builders are called, so the query matches
                // the one the model sends.
                var url = (string)Private(model, "GetEmployeeUrl");
                var found = http.PostAsync(url, (HttpContent)Private(model, "EmployeeFilters")).Result;
                // The first listed employee is taken; an empty list leaves Employee null.
                model.Employee = JsonConvert.DeserializeObject<EmployeeListDto>(found.EnsureSuccessStatusCode().Content.ReadAsStringAsync().Result).Items.FirstOrDefault();
                if (model.IsEmployerUser)
                    model.EmployerSettings = JsonConvert.DeserializeObject<EmployerSettingsDto>(http.GetStringAsync(server.Root + "/api/samba-payslip/v1/company-sign-settings").Result);
            }
            return model;
        }

        private static HttpClient Client(MainModel model)
        {
            var http = model.HttpHelper.GetHttpClient();
            // Requests are authorized with the UDSLongToken scheme and the model's token.
            http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("UDSLongToken", model.Token);
            return http;
        }

        /// <summary>
        /// A Type target invokes a static method with no instance; any other target invokes an
        /// instance method on itself. A name that matches nothing makes GetMethod return null and
        /// the call throw NullReferenceException. An exception thrown inside the method reaches the
        /// caller wrapped in TargetInvocationException.
        /// </summary>
        public static object Private(object target, string method, params object[] args) =>
            (target as Type ?? target.GetType()).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).Invoke(target as Type == null ? target : null, args);

        /// <summary>A document in a storage folder of the company, as the web application stores payslips.</summary>
        public static (string Folder, string Document) Store(ServerFixture server, string name, byte[] content = null, string folder = null)
        {
            // Every call makes a new document id; a folder is made only when none is given, so
            // documents can share one.
            var document = Guid.NewGuid().ToString();
            folder = folder ?? Guid.NewGuid().ToString();
            // The shared list is written under a lock on itself; without content, the sample PDF
            // from SambaTestKit is stored.
            lock (server.Server.State.Items("folderDocuments"))
                server.Server.State.Items("folderDocuments").Add(new JObject
                {
                    ["folderId"] = folder, ["documentId"] = document, ["companyId"] = "c0a80001-0000-4000-8000-000000000001", ["name"] = name,
                    ["contentType"] = "application/pdf", ["content"] = Convert.ToBase64String(content ?? Samba.SambaTestKit.Pdf()), ["modifiedDate"] = DateTime.UtcNow.ToString("o"),
                });
            return (folder, document);
        }

        /// <summary>
        /// Single throws when the id is missing or appears more than once.
        /// </summary>
        public static JObject Stored(ServerFixture server, string document) =>
            server.Server.State.Items("folderDocuments").OfType<JObject>().Single(d => (string)d["documentId"] == document);

        /// <summary>A PKCS#12 of a self-signed RSA certificate and its key.</summary>
        public static (byte[] Pkcs12, X509Certificate Certificate) Pfx(string subject, DateTime notAfter, string password)
        {
            var generator = new RsaKeyPairGenerator();
            generator.Init(new KeyGenerationParameters(new SecureRandom(), 2048));
            var keys = generator.GenerateKeyPair();
            var builder = new X509V3CertificateGenerator();
            // The serial comes from the clock ticks, so certificates made at different moments get
            // different serials.
            builder.SetSerialNumber(BigInteger.ValueOf(DateTime.Now.Ticks));
            builder.SetIssuerDN(new X509Name(subject));
            builder.SetSubjectDN(new X509Name(subject));
            // The validity runs for one year up to notAfter, so a past notAfter gives an already
            // expired certificate.
            builder.SetNotBefore(notAfter.AddYears(-1));
            builder.SetNotAfter(notAfter);
            builder.SetPublicKey(keys.Public);
            var certificate = new X509Certificate(builder.Generate(new Asn1SignatureFactory("SHA256WithRSA", keys.Private)).GetEncoded());
            // The PKCS#12 holds the private key with the certificate, locked by the given
            // password.
            return (PKCS12.GeneratePkcs12(password, certificate, keys.Private), certificate);
        }

        /// <summary>Checks the PDF's detached PKCS#7 over its byte range against the certificate; gives the box's /Rect.</summary>
        public static float[] AssertSignedBy(byte[] pdf, X509Certificate certificate)
        {
            var text = Latin1.GetString(pdf);
            // The four /ByteRange numbers are the start and length of the signed part before the
            // signature contents, then of the part after it.
            var range = Regex.Match(text, @"/ByteRange\s*\[\s*(\d+)\s+(\d+)\s+(\d+)\s+(\d+)\s*\]").Groups.Cast<Group>().Skip(1).Select(g => int.Parse(g.Value)).ToArray();
            // The second range has to reach the end of the file.
            Xunit.Assert.Equal(pdf.Length, range[2] + range[3]);
            var signed = pdf.Skip(range[0]).Take(range[1]).Concat(pdf.Skip(range[2]).Take(range[3])).ToArray();
            // The hex contents sit between < and >, so one character is skipped on each side. For
            // example, with ByteRange [0 100 150 50], the hex starts at 101 and runs 48
            // characters.
            var cms = new CmsSignedData(new CmsProcessableByteArray(signed), Hex.Decode(text.Substring(range[0] + range[1] + 1, range[2] - range[0] - range[1] - 2)));
            // Exactly one signer must verify over the covered bytes with this certificate's public
            // key.
            Xunit.Assert.True(cms.GetSignerInfos().GetSigners().Cast<SignerInformation>().Single().Verify(DotNetUtilities.FromX509Certificate(certificate)));
            // Takes the /Rect of the first signature field written on a single line, parsing the
            // numbers with the invariant culture.
            return Regex.Match(text, @"/FT\s*/Sig[^\n]*?/Rect\s*\[([^\]]+)\]").Groups[1].Value
                .Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(v => float.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
        }
    }
}
