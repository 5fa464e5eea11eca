// Stand-in replacement for the Spire.PDF library, which no package registry serves (see README.md):
// it hands the work to PDFsharp and BouncyCastle.
// Only the members this code base calls. No key can be checked here, so none is accepted: the
// library stays an unlicensed copy, and PdfDocument.SaveToFile marks every page it saves.
namespace Spire.License
{
    public static class LicenseProvider
    {
        /// <summary>Accepts no key; the document stays unlicensed.</summary>
        public static void SetLicenseKey(string key)
        {
        }
    }
}
