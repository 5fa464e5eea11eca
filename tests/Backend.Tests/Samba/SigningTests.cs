/*
 * Tests building PKCS#12 files and signing local PDFs with the payslip client. Both tests share
 * one self-signed RSA certificate and key, built lazily with BouncyCastle, so the 2048-bit key is
 * generated once per run. The first test turns the certificate into .pfx files in two ways and
 * reopens them with X509Certificate2. The second signs PDFs from SambaTestKit.Pdf and checks each
 * one with RecibosTestKit.AssertSignedBy, including a failed save that must leave the source file
 * unchanged.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using MelvaBex.SambaClientInterface;
using MelvaBex.SambaClientInterface.PKCS;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using X509V3CertificateGenerator = Org.BouncyCastle.X509.X509V3CertificateGenerator;
using Xunit;
using static Backend.Tests.Samba.SambaTestKit;
using RecibosTestKit = Backend.Tests.Recibos.RecibosTestKit;

namespace Backend.Tests.Samba
{
    public class SigningTests
    {
        /// <summary>
        /// Lazy builds the pair on first use only, and its default mode keeps that first build
        /// thread-safe.
        /// </summary>
        private static readonly Lazy<(X509Certificate Certificate, AsymmetricKeyParameter Key)> Owner = new Lazy<(X509Certificate, AsymmetricKeyParameter)>(NewCertificate);

        /// <summary>A self-signed RSA certificate and its key.</summary>
        private static (X509Certificate Certificate, AsymmetricKeyParameter Key) NewCertificate()
        {
            var generator = new RsaKeyPairGenerator();
            // A 2048-bit RSA key pair drawn from a fresh SecureRandom.
            generator.Init(new KeyGenerationParameters(new SecureRandom(), 2048));
            var keys = generator.GenerateKeyPair();
            var builder = new X509V3CertificateGenerator();
            var name = new X509Name("CN=Ana Owner, O=Example Company SA, C=AR");
            // The tick count serves as the serial, so certificates built at different moments get
            // different serials.
            builder.SetSerialNumber(BigInteger.ValueOf(DateTime.Now.Ticks));
            // Issuer and subject are the same name, which makes the certificate self-signed.
            builder.SetIssuerDN(name);
            builder.SetSubjectDN(name);
            // Validity starts a day back, so a clock running slightly behind still treats the
            // certificate as valid.
            builder.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            builder.SetNotAfter(DateTime.UtcNow.AddYears(1));
            builder.SetPublicKey(keys.Public);
            var certificate = builder.Generate(new Asn1SignatureFactory("SHA256WithRSA", keys.Private));
            // Re-encoding into the System.Security X509Certificate gives the type that the client
            // and PKCS12 calls take, and the BouncyCastle private key travels alongside it.
            return (new X509Certificate(certificate.GetEncoded()), keys.Private);
        }

        [Fact]
        public void Pkcs12FilesAreBuiltFromACertificate()
        {
            var dir = TempDir();
            var (certificate, key) = Owner.Value;
            var cerPath = Path.Combine(dir, "owner.cer");
            // Only the public certificate goes into the .cer file; no key is written.
            File.WriteAllBytes(cerPath, certificate.GetRawCertData());

            // The pfx built from that .cer and password reopens with a private key and the same
            // thumbprint as the certificate.
            new SambaPayslips().GeneratePfxFile(cerPath, "Secret-1", Path.Combine(dir, "fresh.pfx"));
            var fresh = new X509Certificate2(Path.Combine(dir, "fresh.pfx"), "Secret-1");
            Assert.True(fresh.HasPrivateKey);
            Assert.Equal(certificate.GetCertHashString(), fresh.Thumbprint);

            // GeneratePFX returns the path it wrote: the folder, then the name with .pfx added.
            var withKey = PKCS12.GeneratePFX(PKCS12.GeneratePkcs12("Secret-2", certificate, key), Path.Combine(dir, "own"), "withKey");
            Assert.Equal(Path.Combine(dir, "own") + "\\withKey.pfx", withKey);
            Assert.True(new X509Certificate2(File.ReadAllBytes(withKey), "Secret-2").HasPrivateKey);
            // OpenPFX on a folder that does not exist throws DirectoryNotFoundException.
            Assert.Throws<DirectoryNotFoundException>(() => PKCS12.OpenPFX(Path.Combine(dir, "missing"), "withKey"));
        }

        [Fact]
        public void SignLocalDocumentWithAPfxAndWithAnX509Certificate2()
        {
            var dir = TempDir();
            var (certificate, key) = Owner.Value;
            // With a single path argument, GeneratePFX returns the pfx path that the signing calls
            // below use.
            var pfx = PKCS12.GeneratePFX(PKCS12.GeneratePkcs12("Secret-1", certificate, key), Path.Combine(dir, "owner.pfx"));
            var client = new SambaPayslips();

            var first = Path.Combine(dir, "first.pdf");
            File.WriteAllBytes(first, Pdf());
            // Signing through a pfx path rewrites the input file in place, and no Signed copy is
            // left beside it.
            client.SignLocalDocument(first, pfx, "Secret-1", "Ana Owner", "Buenos Aires", "Payslip", "employer@example.com", includeLocationInSignature: true);
            RecibosTestKit.AssertSignedBy(File.ReadAllBytes(first), certificate);
            Assert.False(File.Exists(Path.Combine(dir, "firstSigned.pdf")));

            var second = Path.Combine(dir, "second.pdf");
            File.WriteAllBytes(second, Pdf());
            var x509 = new X509Certificate2(pfx, "Secret-1", X509KeyStorageFlags.Exportable);
            // This overload takes the certificate object in place of a path and password, plus two
            // further numbers after the email; the key was loaded as exportable.
            client.SignLocalDocument(second, x509, "Ana Owner", "Buenos Aires", "Payslip", "employer@example.com", 100, 100);
            RecibosTestKit.AssertSignedBy(File.ReadAllBytes(second), certificate);

            var upper = Path.Combine(dir, "upper.PDF");
            File.WriteAllBytes(upper, Pdf());
            client.SignLocalDocument(upper, pfx, "Secret-1", "Ana Owner", "Buenos Aires", "Payslip", "employer@example.com");
            RecibosTestKit.AssertSignedBy(File.ReadAllBytes(upper), certificate);
            // An upper-case .PDF extension signs the same way, and only the original file matches
            // upper* afterwards.
            Assert.Single(Directory.GetFiles(dir, "upper*"));

            // The save fails (a certificate without its key) beside an output file left from before: the source stays.
            var source = Path.Combine(dir, "payslip.pdf");
            var pdf = Pdf();
            File.WriteAllBytes(source, pdf);
            // A one-byte file already sits at the signed-output name before the failing call.
            File.WriteAllBytes(Path.Combine(dir, "payslipSigned.pdf"), new byte[] { 37 });
            Assert.ThrowsAny<Exception>(() => client.SignLocalDocument(source, new X509Certificate2(certificate.GetRawCertData()), "Ana Owner", "Buenos Aires", "Payslip", "employer@example.com"));
            // The source bytes still equal the original, so a failed save did not replace the
            // input.
            Assert.Equal(pdf, File.ReadAllBytes(source));
        }
    }
}
