// Stand-in replacement for the Spire.PDF library, which no package registry serves (see README.md):
// it hands the work to PDFsharp and BouncyCastle.
// Makes the detached PKCS#7 (CMS) signature of the bytes PDFsharp hands over (the /ByteRange of the
// written file) with BouncyCastle: SHA-256, signed attributes, the certificate chain included.
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.X509.Store;
using PdfSharp.Pdf.Signatures;

namespace Spire.Pdf.Security
{
    internal sealed class CmsSigner : IDigitalSigner
    {
        private readonly PdfCertificate certificate;

        public CmsSigner(PdfCertificate certificate)
        {
            this.certificate = certificate;
        }

        public string CertificateName => certificate.Certificate.GetNameInfo(X509NameType.SimpleName, false);

        /// <summary>The size of a signature over no data: the same as over any data.</summary>
        public Task<int> GetSignatureSizeAsync()
        {
            return Task.FromResult(Sign(new MemoryStream()).Length);
        }

        public Task<byte[]> GetSignatureAsync(Stream stream)
        {
            return Task.FromResult(Sign(stream));
        }

        private byte[] Sign(Stream content)
        {
            // Read from the start, by hand: PDFsharp's ranged stream is handed over at its end and
            // cannot tell whether it seeks, which CopyTo asks.
            content.Position = 0;
            var data = new MemoryStream();
            var buffer = new byte[81920];
            int read;
            while ((read = content.Read(buffer, 0, buffer.Length)) > 0)
            {
                data.Write(buffer, 0, read);
            }
            var generator = new CmsSignedDataGenerator();
            generator.AddSignerInfoGenerator(
                new SignerInfoGeneratorBuilder().Build(certificate.GetSignatureFactory(), certificate.Chain[0]));
            generator.AddCertificates(X509StoreFactory.Create("Certificate/Collection",
                new X509CollectionStoreParameters(certificate.Chain)));
            return generator.Generate(new CmsProcessableByteArray(data.ToArray()), false).GetEncoded();
        }
    }
}
