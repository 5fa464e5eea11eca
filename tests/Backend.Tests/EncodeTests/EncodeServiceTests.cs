/*
 * Runs each EncodeRepository job against the Encode service of the shared server fixture:
 * subscription, distinguished name, request upload, certificate download and renewal, payment and
 * existence checks, user listings, and lookup lists. Issue chains the first four steps and returns
 * the request id and the certificate text. Each test uses its own CUIL and CUIT, because the
 * service keeps its state across all tests in the "server" collection.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Encode;
using Encode.PKCS;
using Encode.Utilities;
using Encode.XmlRequestEntities;
using Org.BouncyCastle.X509;
using Xunit;
using static Backend.Tests.EncodeTests.EncodeSamples;

namespace Backend.Tests.EncodeTests
{
    /// <summary>The jobs of EncodeRepository against the stand-in Encode service.</summary>
    [Collection("server")]
    public class EncodeServiceTests
    {
        /// <summary>
        /// Supplies the running server and its state; the user-listing test uses it to sign in.
        /// </summary>
        private readonly ServerFixture fixture;
        private readonly EncodeRepository repo = new EncodeRepository();

        public EncodeServiceTests(ServerFixture fixture) => this.fixture = fixture;

        /// <summary>Request, DN, upload and download, as 007 joins them; returns the request id and the certificate text.</summary>
        private (string Id, string Pem) Issue(string cuil, string cuit, Org.BouncyCastle.Crypto.AsymmetricCipherKeyPair keys)
        {
            // A fresh subscription must yield a numeric request id. Every later step is keyed by
            // that id.
            var id = Send(repo, Subscription(long.Parse(cuil), cuit));
            Assert.Matches("^[0-9]+$", id);
            // The subject of the request is taken from the distinguished name the service returns
            // for this id, so the certificate subject comes from the service, not from the test.
            var upload = repo.UploadRequest(cuil, cuit, "EMP", Request(repo.GetDistinguishedName(cuil, cuit, id), keys), "B");
            // Code "0" in the first row of the upload result means the request was accepted.
            Assert.Equal("0", upload.Rows[0]["codigo"]);
            return (id, repo.GetMovilCertificate(cuil, cuit, "EMP", id));
        }

        [Fact]
        public void Issuance_GivesTheCertificateOfTheUploadedRequest()
        {
            // A 2048-bit key, so a larger key than the other tests use also goes through the full
            // issuance.
            var keys = PKCS10Generator.AsymentricCipherKeyPairGenerator(2048);
            var (id, pem) = Issue("20301234565", "30712345671", keys);

            // The certificate text is turned into bytes and loaded by the platform certificate
            // class.
            var certificate = new X509Certificate2(Org.BouncyCastle.Utilities.Strings.ToUtf8ByteArray(pem));
            // StartsWith allows further attributes after C=AR. The platform lists the subject with
            // the serial number first.
            Assert.StartsWith("SERIALNUMBER=CUIL 20301234565, CN=WORKER JUAN, O=EXAMPLE COMPANY 30712345671, C=AR", certificate.Subject);
            // The raw DER is parsed with BouncyCastle so that its public key can be compared with
            // the BouncyCastle key that signed the request.
            Assert.Equal(keys.Public, new X509CertificateParser().ReadCertificate(certificate.RawData).GetPublicKey());
            Assert.True(certificate.NotAfter > DateTime.Now.AddYears(1));
            // An id the test never issued returns the code -7 instead of certificate text.
            Assert.Equal("-7", repo.GetMovilCertificate("20301234565", "30712345671", "EMP", "999999"));
        }

        [Fact]
        public void Renewal_IssuesANewCertificateForTheSameSubject()
        {
            var (id, pem) = Issue("20111111112", "30700000015", PKCS10Generator.AsymentricCipherKeyPairGenerator(1024));
            var old = new X509Certificate2(Org.BouncyCastle.Utilities.Strings.ToUtf8ByteArray(pem));

            // Renewal is keyed by the old certificate's thumbprint and returns a new request id.
            var renewalId = repo.RenewCertificate(old.Thumbprint, "30700000015", "20111111112");
            // A fresh key pair, so the check below proves the renewed certificate carries the new
            // key, not the old one.
            var keys = PKCS10Generator.AsymentricCipherKeyPairGenerator(1024);
            var csr = Request(repo.GetDistinguishedName("20111111112", "30700000015", renewalId), keys);
            Assert.Equal("0", repo.UploadRequerimentsForRenew("20111111112", "30700000015", "EMP", csr, "B", renewalId).Rows[0]["codigo"]);

            var renewed = new X509Certificate2(Org.BouncyCastle.Utilities.Strings.ToUtf8ByteArray(repo.GetMovilCertificate("20111111112", "30700000015", "EMP", renewalId)));
            Assert.Equal(old.Subject, renewed.Subject);
            Assert.Equal(keys.Public, new X509CertificateParser().ReadCertificate(renewed.RawData).GetPublicKey());
            // A second renewal of the same thumbprint is refused with -7.
            Assert.Equal("-7", repo.RenewCertificate(old.Thumbprint, "30700000015", "20111111112"));
        }

        [Fact]
        public void ChecksAndPayment_WorkOnTheStoredRequests()
        {
            var (id, _) = Issue("20222222223", "30722222221", PKCS10Generator.AsymentricCipherKeyPairGenerator(1024));

            // Only the CUIT that Issue subscribed exists; an unused CUIT returns "0".
            Assert.Equal("1", repo.CuitVigente("30722222221", "EMP"));
            Assert.Equal("0", repo.CuitVigente("30799999991", "EMP"));
            // The company name is given in mixed case, so the test expects the match to ignore
            // case.
            Assert.Equal("1", repo.RazonVigente("Example Company 30722222221"));
            // Paying before a payment has been generated returns -2.
            Assert.Equal("-2", repo.PagarOnline(id));
            var payment = repo.GenerarPago(id);
            Assert.Matches("^[0-9]+$", payment);
            // Generating a payment twice for the same request returns the same payment number.
            Assert.Equal(payment, repo.GenerarPago(id));
            Assert.Equal("1", repo.PagarOnline(id));
            // Request id "1" has no payment to generate in the shared state, so -7 is expected.
            Assert.Equal("-7", repo.GenerarPago("1"));
        }

        [Fact]
        public void UsersRequests_ListTheCompanysRequestsForASignedInUser()
        {
            var (issued, _) = Issue("20333333334", "30733333331", PKCS10Generator.AsymentricCipherKeyPairGenerator(1024));
            // A second subscription for the same worker and company stays pending, since no
            // request is uploaded for it.
            var pending = Send(repo, Subscription(20333333334, "30733333331"));
            // The token comes from signing in directly on the server state, with credentials that
            // state already holds.
            var token = fixture.Server.State.SignIn("employee@example.com", "Employee-1").Token;

            var authorizations = Serializer.XmlDeserialize<ElementsListDto>(repo.GetListAutorizationForUser("employee@example.com", "Employee-1", token, "30733333331"));
            // Only the issued request appears among the authorizations; the pending one is left
            // out.
            Assert.Equal(new[] { uint.Parse(issued) }, authorizations.Items.Select(e => e.Id));
            var ids = Serializer.XmlDeserialize<ElementsListDto>(repo.ObtenerListaIdsSolicitudes("employee@example.com", "Employee-1", token, "30733333331"));
            // Ordering by id puts the issued request first, because it was created before the
            // pending one.
            Assert.Equal(new[] { "EMITIDA", "PENDIENTE" }, ids.Items.OrderBy(e => e.Id).Select(e => e.Description));
            Assert.Contains("estado=\"PENDIENTE\"", repo.ObtenerSolicitudPorId("employee@example.com", "Employee-1", token, long.Parse(pending)));
            // A wrong password returns -1 instead of an XML list.
            Assert.Equal("-1", repo.ObtenerListaIdsSolicitudes("employee@example.com", "wrong", token, "30733333331"));
        }

        [Fact]
        public void LookupLists_AndClientCompany_ComeFromTheServiceState()
        {
            // Every lookup reply is the same list document, so one local function reads them all.
            ElementsListDto List(string xml) => Serializer.XmlDeserialize<ElementsListDto>(xml);
            foreach (var list in new[] { repo.ObtenerActividadesAfip(), repo.ObtenerARS(), repo.ObtenerCargos(), repo.ObtenerCondicionesIVA(), repo.GetCountries(),
                                         repo.ObtenerSexos(), repo.ObtenerTiposDocumento(), repo.ObtenerTiposEmpresa() })
                Assert.NotEmpty(List(list).Items);
            Assert.Contains(List(repo.ObtenerProveedoresCriptograficos()).Items, e => e.Description == Provider);
            // Country "1" has four provinces in the server state, and province "2" has the two
            // localities below, in that order.
            Assert.Equal(4, List(repo.ObtenerProvincias("1")).Items.Count);
            Assert.Equal(new[] { "LA PLATA", "MAR DEL PLATA" }, List(repo.ObtenerLocalidades("2")).Items.Select(e => e.Description));

            // The subscription stores the company, so the query below can find it by CUIT.
            Send(repo, Subscription(20444444445, "30744444441"));
            // The reply is a tabla element with one fila per row and one attribute per selected
            // column.
            Assert.Equal("<tabla><fila razon=\"EXAMPLE COMPANY 30744444441\" /></tabla>",
                repo.ObtenerClienteEmpresa("SELECT razon FROM ClienteEmpresa WHERE cuit = '30744444441'"));
            // A DELETE statement returns -2 rather than a table.
            Assert.Equal("-2", repo.ObtenerClienteEmpresa("DELETE FROM ClienteEmpresa"));
        }
    }
}
