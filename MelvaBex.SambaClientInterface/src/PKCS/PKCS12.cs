using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;


namespace MelvaBex.SambaClientInterface.PKCS
{
    /// <summary>
    /// This class is used to generate a Pkcs12.
    /// </summary>
    public class PKCS12
    {
        /// <summary>
        /// This method generates a Pkcs from a certificate and private key.
        /// </summary>
        /// <param name="password">the string passw of the certificate.</param>
        /// <param name="certifcateParam">certificate to convert.</param>
        /// <param name="privateKey">private key of the certificate.</param>
        /// <returns>byte[] of the certificate in pkcs12.</returns>
        public static byte[] GeneratePkcs12(string password, X509Certificate certifcateParam, AsymmetricKeyParameter privateKey)
        {
            var store = new Pkcs12StoreBuilder().Build();
            var certificado = DotNetUtilities.FromX509Certificate(certifcateParam);
            var certEntry = new X509CertificateEntry(certificado);
            // The certificate is stored under its subject name, while the key entry below uses the
            // issuer name as its alias.
            store.SetCertificateEntry(certificado.SubjectDN.ToString(), certEntry);
            var cerKey = new AsymmetricKeyEntry(privateKey);
            // The key entry chains to the same certificate entry, so the key and certificate are
            // linked inside the file.
            store.SetKeyEntry(certificado.IssuerDN.ToString(), cerKey, new[] { certEntry });
            using (var ms = new MemoryStream())
            {
                // A null password throws here, before anything is written.
                store.Save(ms, password.ToCharArray(), new SecureRandom());
                return ms.ToArray();
            }
        }

        /// <summary>
        /// This method generates a Pkcs from a certificate.
        /// </summary>
        /// <param name="password">string password of the certificate.</param>
        /// <param name="certifcateParam">certificate to convert.</param>
        public static byte[] GeneratePkcs12(string password, X509Certificate certifcateParam)
        {
            var store = new Pkcs12StoreBuilder().Build();
            var certificado = DotNetUtilities.FromX509Certificate(certifcateParam);
            var certEntry = new X509CertificateEntry(certificado);
            store.SetCertificateEntry(certificado.SubjectDN.ToString(), certEntry);
            // This overload pairs the certificate with a freshly generated 2048-bit RSA key, not
            // with the certificate's own key.
            var keyEngine = new RsaKeyPairGenerator();
            keyEngine.Init(new KeyGenerationParameters(new SecureRandom(), 2048));
            var privKey = keyEngine.GenerateKeyPair().Private;
            var cerKey = new AsymmetricKeyEntry(privKey);
            store.SetKeyEntry(certificado.IssuerDN.ToString(), cerKey, new[] { certEntry });
            using (var ms = new MemoryStream())
            {
                store.Save(ms, password.ToCharArray(), new SecureRandom());
                return ms.ToArray();
            }
        }

        /// <summary>
        /// This method writes the Pkcs12 file in the path indicated.
        /// </summary>
        /// <param name="pkcs12">byte[] of the PKCS12 created from a certificate.</param>
        /// <param name="path">path where is going to be created the pfx.</param>
        /// <param name="fileName">the name of the file.</param>
        public static string GeneratePFX(byte[] pkcs12, string path, string fileName)
        {
            // Builds the path with a backslash separator and always adds ".pfx"; FileMode.Create
            // overwrites any existing file.
            var file = path + "\\" + fileName + ".pfx";
            var fileStream = new FileStream(path + "\\" + fileName + ".pfx", FileMode.Create, FileAccess.Write);
            // If Write throws, Close is skipped and the file handle stays open.
            fileStream.Write(pkcs12, 0, pkcs12.Length);
            fileStream.Close();
            return file;
        }

        /// <summary>
        /// This method stores the Pkcs12 in the path with the file name indicated.
        /// </summary>
        /// <param name="pkcs12">byte[] of the PKCS12 created from a certificate.</param>
        /// <param name="pathAndName">the path where the file will be create and the name of the file.</param>
        public static string GeneratePFX(byte[] pkcs12, string pathAndName)
        {
            // The given path is used exactly as passed, with no extension added.
            var fileStream = new FileStream(pathAndName, FileMode.Create, FileAccess.Write);
            fileStream.Write(pkcs12, 0, pkcs12.Length);
            fileStream.Close();
            return pathAndName;
        }

        /// <summary>
        /// This method creates a the pfx with a filename Encode in temporal directory..
        /// </summary>
        /// <param name="pkcs12">byte[] of the PKCS12 created from a certificate.</param>
        public static string GeneratePFXInTempDirectory(byte[] pkcs12)
        {
            // Writes "Encode.pfx" into a "certificate" folder under the temp path, made if missing.
            Directory.CreateDirectory(Path.GetTempPath() + "\\certificate");
            GeneratePFX(pkcs12, Path.GetTempPath() + "\\certificate", "Encode");
            // Returns the folder, not the file path.
            return Path.GetTempPath() + "\\certificate";
        }

        /// <summary>
        /// This method searches in the path the pfx file indicated to be opened.
        /// </summary>
        /// <param name="path">path where is the file.</param>
        /// <param name="fileName">filename with the extension of the file.</param>
        public static void OpenPFX(string path, string fileName)
        {
            // Opens the file with the shell's default handler for .pfx files.
            if (Directory.Exists(path))
            {
                if (File.Exists(path + "\\" + fileName + ".pfx"))
                {
                    var proc = new System.Diagnostics.Process();
                    proc.StartInfo.FileName = path + "\\" + fileName + ".pfx";
                    proc.StartInfo.UseShellExecute = true;
                    proc.Start();
                }
                else
                {
                    throw new FileNotFoundException("Could't find the file: " + fileName + " in the directory : " + path);
                }
            }
            else
            {
                throw new DirectoryNotFoundException("The path: " + path + " Not Found");
            }
        }

        /// <summary>
        /// This method searches the Encode.Pfx that is in temporal Directory.
        /// </summary>
        public static void OpenPFXFromTempDirectory()
        {
            // Expects the same folder and file name that GeneratePFXInTempDirectory writes.
            OpenPFX(Path.GetTempPath() + "\\certificate", "Encode");
        }
    }
}
