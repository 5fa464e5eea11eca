using System.IO;
using System.Linq;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;

namespace Encode.PKCS
{
    /// <summary>
    /// RSA key pairs and PEM PKCS#10 certificate requests for the Encode service.
    /// </summary>
    public static class PKCS10Generator
    {
        /// <summary>Enrollment CSP provider attribute (keySpec, provider name, bit string).</summary>
        private static readonly DerObjectIdentifier EnrollmentCspProvider = new DerObjectIdentifier("1.3.6.1.4.1.311.13.2.2");

        public static AsymmetricCipherKeyPair AsymentricCipherKeyPairGenerator(int bits)
        {
            var generator = new RsaKeyPairGenerator();
            generator.Init(new KeyGenerationParameters(new SecureRandom(), bits));
            return generator.GenerateKeyPair();
        }

        /// <summary>
        /// A SHA-256/RSA signed request for the distinguished name, carrying the provider and the
        /// configuration bits ("0"/"1" text) in an enrollment CSP provider attribute.
        /// </summary>
        public static string GenerateRequest(string distinguishedName, string provider, string configBits, AsymmetricCipherKeyPair keyPair)
        {
            var bits = configBits ?? string.Empty;
            if (bits.Any(c => c != '0' && c != '1'))
                throw new System.ArgumentException("Only 0 and 1 are allowed.", nameof(configBits));
            var data = new byte[(bits.Length + 7) / 8];
            for (int i = 0; i < bits.Length; i++)
                if (bits[i] == '1')
                    data[i / 8] |= (byte)(0x80 >> (i % 8));
            var cspProvider = new DerSequence(new DerInteger(1), new DerBmpString(provider ?? string.Empty),
                new DerBitString(data, (8 - bits.Length % 8) % 8));
            var attributes = new DerSet(new AttributePkcs(EnrollmentCspProvider, new DerSet(cspProvider)));

            var request = new Pkcs10CertificationRequest(new Asn1SignatureFactory("SHA256WITHRSA", keyPair.Private),
                new X509Name(distinguishedName), keyPair.Public, attributes);
            using (var text = new StringWriter())
            {
                new PemWriter(text).WriteObject(request);
                return text.ToString();
            }
        }
    }
}
