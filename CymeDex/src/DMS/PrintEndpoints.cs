/*
 * Builds download URLs under the authorization domain from a culture name, then fetches either a
 * version text or an installer package. GetVersion returns null when the reply has no content or
 * the text does not parse as a Version. GetInstallerPackageFile copies the package into a
 * temporary file and returns its path; on any failure it deletes that file and returns null.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net.Http;
namespace CymeDex.DMS
{
    public class PrintEndpoints
    {
        private const string PrintUrl = "/ua/smb/-data/{0}/staff";
        private const string VersionFilename = "version.txt";
        private const string PackageFilename = "recibos_link_installer.{0}.msi";

        public static Version GetVersion()
        {
            var cultureParts = CultureInfo.CurrentCulture.ToString().Split('-');
            // For culture en-US the parts are en and US, giving the segment
            // /ua/smb/-data/us-en/staff followed by /version.txt. Only this path is lowercased,
            // not the domain. A culture name without a hyphen has no second part, so the index
            // throws.
            var url = $"{AuthorizationSingleton.Instance.Domain}{string.Format(PrintUrl, cultureParts[1] + "-" + cultureParts[0]).ToLower()}/{VersionFilename}";

            using (HttpResponseMessage response = new HttpClientWrapper().Get(url))
            {
                if (response.Content == null)
                    return null;
                var version = response.Content.ReadAsStringAsync().Result;
                try
                {
                    return new Version(version);
                }
                catch
                {
                    return null;
                }
            }
        }

        public static string GetInstallerPackageFile(CultureInfo culture)
        {
            var cultureParts = culture.ToString().Split('-');
            // For en-US the package file name becomes recibos_link_installer.en_us.msi.
            var url = $"{AuthorizationSingleton.Instance.Domain}" +
                      $"{string.Format(PrintUrl, cultureParts[1] + "-" + cultureParts[0]).ToLower()}/" +
                      $"{string.Format(PackageFilename, culture.ToString().Replace('-', '_').ToLower())}";
            string filePath = string.Empty;

            try
            {
                using (var remoteFile = new HttpClientWrapper().GetStream(url))
                {
                    filePath = Path.GetTempFileName();
                    using (FileStream localFile = File.OpenWrite(filePath))
                    {
                        // Wait blocks until the copy finishes, so the file is complete before its
                        // path is returned.
                        remoteFile.CopyToAsync(localFile).Wait();
                    }
                    return filePath;
                }
            }
            catch
            {
                // filePath is still empty if the failure happened before the temp file was
                // created, so only a file that was actually created gets deleted.
                if (File.Exists(filePath))
                    File.Delete(filePath);
                return null;
            }
        }
    }
}
