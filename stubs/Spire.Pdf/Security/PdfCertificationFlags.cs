// Stand-in replacement for the Spire.PDF library, which no package registry serves (see README.md):
// it hands the work to PDFsharp and BouncyCastle.
// Only the members this code base calls.
namespace Spire.Pdf.Security
{
    /// <summary>What a certified document allows after signing (the DocMDP permission level).</summary>
    public enum PdfCertificationFlags
    {
        ForbidChanges = 1
    }
}
