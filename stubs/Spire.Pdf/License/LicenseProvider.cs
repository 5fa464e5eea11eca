// Stand-in replacement for the Spire.PDF library, which no package registry serves (see README.md):
// it hands the work to PDFsharp and BouncyCastle.
// Only the members this code base calls. Keeps the key it is given and checks nothing.
namespace Spire.License
{
    public static class LicenseProvider
    {
        /// <summary>The last key handed in; nothing reads or checks it.</summary>
        public static string LicenseKey { get; private set; }

        public static void SetLicenseKey(string key)
        {
            LicenseKey = key;
        }
    }
}
