// Stand-in replacement for the Spire.PDF library, which no package registry serves (see README.md):
// it hands the work to PDFsharp and BouncyCastle.
// Only the members this code base calls. The certificate and key are read with BouncyCastle; the
// key signs the PKCS#7 (CMS) signature made in CmsSigner.
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Pkcs;
using BcX509Certificate = Org.BouncyCastle.X509.X509Certificate;

namespace Spire.Pdf.Security
{
    public class PdfCertificate
    {
        private readonly AsymmetricKeyParameter pfxKey;

        /// <summary>Opens a PKCS#12 (.pfx) file: its first entry holding a private key.</summary>
        public PdfCertificate(string path, string password)
        {
            Pkcs12Store store;
            using (var stream = File.OpenRead(path))
            {
                store = new Pkcs12Store(stream, (password ?? string.Empty).ToCharArray());
            }
            string alias = store.Aliases.Cast<string>().FirstOrDefault(store.IsKeyEntry);
            if (alias == null)
            {
                throw new CryptographicException("The PKCS#12 file holds no private key: " + path);
            }
            pfxKey = store.GetKey(alias).Key;
            Chain = store.GetCertificateChain(alias).Select(entry => entry.Certificate).ToArray();
            if (Chain.Length == 0)
            {
                Chain = new[] { store.GetCertificate(alias).Certificate };
            }
            Certificate = new X509Certificate2(Chain[0].GetEncoded());
        }

        /// <summary>A DER certificate; the signing key is set through PrivateKey.</summary>
        public PdfCertificate(byte[] certData)
        {
            Certificate = new X509Certificate2(certData);
            Chain = new[] { new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(certData) };
        }

        /// <summary>RSA key of the certificate when it was not read from a .pfx file.</summary>
        public RSA PrivateKey { get; set; }

        /// <summary>Subject distinguished name, e.g. "CN=Some Name, O=Org".</summary>
        public string Subject => Certificate.Subject;

        internal X509Certificate2 Certificate { get; }

        /// <summary>Signer certificate first.</summary>
        internal BcX509Certificate[] Chain { get; }

        /// <summary>End of validity in local time, written in the current culture.</summary>
        public string GetExpirationDateString()
        {
            return Certificate.NotAfter.ToString();
        }

        /// <summary>SHA-256 with RSA by the .pfx key or by PrivateKey.</summary>
        internal ISignatureFactory GetSignatureFactory()
        {
            if (pfxKey != null)
            {
                return new Asn1SignatureFactory("SHA256WITHRSA", pfxKey);
            }
            if (PrivateKey == null)
            {
                throw new CryptographicException("The certificate has no private key.");
            }
            return new RsaSignatureFactory(PrivateKey);
        }

        /// <summary>Signs through the .NET RSA object, so keys that cannot be exported work too.</summary>
        private sealed class RsaSignatureFactory : ISignatureFactory
        {
            private readonly RSA rsa;

            public RsaSignatureFactory(RSA rsa)
            {
                this.rsa = rsa;
            }

            public object AlgorithmDetails =>
                new AlgorithmIdentifier(PkcsObjectIdentifiers.Sha256WithRsaEncryption, DerNull.Instance);

            public IStreamCalculator CreateCalculator()
            {
                return new Calculator(rsa);
            }

            private sealed class Calculator : IStreamCalculator
            {
                private readonly RSA rsa;
                private readonly MemoryStream data = new MemoryStream();

                public Calculator(RSA rsa)
                {
                    this.rsa = rsa;
                }

                public Stream Stream => data;

                public object GetResult()
                {
                    return new SimpleBlockResult(
                        rsa.SignData(data.ToArray(), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
                }
            }
        }
    }
}
