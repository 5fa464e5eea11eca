/*
 * Drives the Samba clients end to end with data it builds itself. It sets the user on the shared
 * SambaCredentials instance first and creates the client objects only afterwards. Every file it
 * writes lands in one temporary folder. That folder holds the payslip zip, the .pfx made from a
 * freshly generated self-signed certificate, and the PDF that is then signed in place. Pdf
 * supplies the bytes both for the zip entry and for the file that is signed, and Certificate
 * supplies the certificate and key that go into the .pfx.
 */
using System;
using System.IO;
using Ionic.Zip;
using MelvaBex.SambaClientInterface;
using MelvaBex.SambaClientInterface.PKCS;
using Newtonsoft.Json;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace Examples
{
    /// <summary>
    /// samba [user] [password]: signs in (a seeded user by default) against the server named by
    /// SambaServer, uploads a payslip zip with its metadata, signs a local PDF with a generated .pfx,
    /// posts one e-sales insert and one e-financial header, and prints the results.
    /// </summary>
    static class SambaExample
    {
        public static void Run(string[] args)
        {
            // The defaults apply by position, so passing one argument replaces only the email and
            // keeps the default password.
            SambaCredentials.Instance.UserEmail = args.Length > 0 ? args[0] : "employer@example.com";
            SambaCredentials.Instance.UserPass = args.Length > 1 ? args[1] : "Employer-1";
            var dir = Path.Combine(Path.GetTempPath(), "samba-example");
            // CreateDirectory does nothing when the folder already exists, so reruns reuse it.
            Directory.CreateDirectory(dir);

            var payslips = new SambaPayslips();
            Console.WriteLine("Company CUIT " + payslips.GetCompanyTaxId() + ", may sign: " + payslips.CanSign());

            var zipPath = Path.Combine(dir, "payslips.zip");
            using (var zip = new ZipFile())
            {
                // The entry name is the same string as PayrollFileName in the metadata below;
                // change both together.
                zip.AddEntry("EMP-001.pdf", Pdf());
                zip.Save(zipPath);
            }
            var metadata = JsonConvert.SerializeObject(new[] { new { EmployeeId = "EMP-001", PayrollFileName = "EMP-001.pdf" } });
            Console.WriteLine("Upload: " + payslips.UploadDocuments(metadata, zipPath));

            // The common name in this subject is the same as the signer name passed to
            // SignLocalDocument below.
            var (certificate, key) = Certificate("CN=Ana Owner, O=Example Company SA, C=AR");
            // The password used to build the PKCS#12 here is passed again to SignLocalDocument,
            // which needs it to open the .pfx.
            var pfx = PKCS12.GeneratePFX(PKCS12.GeneratePkcs12("Example-1", certificate, key), Path.Combine(dir, "owner.pfx"));
            var pdf = Path.Combine(dir, "payslip.pdf");
            // WriteAllBytes replaces any file left by an earlier run, so each run signs a fresh
            // unsigned PDF.
            File.WriteAllBytes(pdf, Pdf());
            payslips.SignLocalDocument(pdf, pfx, "Example-1", "Ana Owner", "Buenos Aires", "Payslip", "employer@example.com");
            // The size is read from the file after the signing call returns.
            Console.WriteLine("Signed " + pdf + " (" + new FileInfo(pdf).Length + " bytes) with " + pfx);

            // The product code carries the local time as hours, minutes and seconds, so 14:03:27
            // gives P-140327. Runs in different seconds of a day therefore post different codes.
            var products = JsonConvert.SerializeObject(new[] { new { Code = "P-" + DateTime.Now.ToString("HHmmss"), Description = "Yerba 1 kg", Price = 3500.0 } });
            Console.WriteLine("E-sales insert: " + new SambaESales().UploadData(MelvaBex.SambaClientInterface.Enumerations.SambaESalesUrl.ProductsBulkload, SambaESales.UploadMethods.Insert, products));

            // Period is the current year and month, written as four digits, a hyphen and two
            // digits.
            var header = JsonConvert.SerializeObject(new { Period = DateTime.Now.ToString("yyyy-MM"), Description = "Example analysis" });
            Console.WriteLine("E-financial header: " + new SambaEFinancial().UploadFinancialAnalysisHeader(header));
        }

        /// <summary>A one-page landscape PDF (842 x 595 points), room for the signature box.</summary>
        static byte[] Pdf()
        {
            // The page is 842 by 595 points, which is A4 turned on its side.
            var document = new PdfSharp.Pdf.PdfDocument();
            var page = document.AddPage();
            page.Width = PdfSharp.Drawing.XUnit.FromPoint(842);
            page.Height = PdfSharp.Drawing.XUnit.FromPoint(595);
            using (var stream = new MemoryStream())
            {
                // Passing false to Save leaves the MemoryStream open, so ToArray can read the
                // bytes afterwards.
                document.Save(stream, false);
                return stream.ToArray();
            }
        }

        /// <summary>A self-signed RSA certificate and its private key.</summary>
        static (System.Security.Cryptography.X509Certificates.X509Certificate, AsymmetricKeyParameter) Certificate(string subject)
        {
            var generator = new RsaKeyPairGenerator();
            // The RSA key is 2048 bits, drawn from a fresh SecureRandom on every call.
            generator.Init(new KeyGenerationParameters(new SecureRandom(), 2048));
            var keys = generator.GenerateKeyPair();
            var builder = new X509V3CertificateGenerator();
            // The serial is the current tick count, so two certificates made within the same tick
            // would share one.
            builder.SetSerialNumber(BigInteger.ValueOf(DateTime.Now.Ticks));
            builder.SetIssuerDN(new X509Name(subject));
            // Issuer and subject are the same name, and the certificate is signed with its own
            // private key below, which makes it self-signed.
            builder.SetSubjectDN(new X509Name(subject));
            // NotBefore is set a day in the past, so the certificate already counts as valid for a
            // reader whose clock runs somewhat behind.
            builder.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            builder.SetNotAfter(DateTime.UtcNow.AddYears(1));
            builder.SetPublicKey(keys.Public);
            var certificate = builder.Generate(new Asn1SignatureFactory("SHA256WithRSA", keys.Private));
            // The certificate is turned into a .NET X509Certificate through its DER encoding,
            // while the key stays a BouncyCastle parameter for PKCS12.GeneratePkcs12.
            return (new System.Security.Cryptography.X509Certificates.X509Certificate(certificate.GetEncoded()), keys.Private);
        }
    }
}
