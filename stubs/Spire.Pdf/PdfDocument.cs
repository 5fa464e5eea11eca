// Stand-in replacement for the Spire.PDF library, which no package registry serves (see README.md):
// it hands the work to PDFsharp and BouncyCastle.
// Only the members this code base calls: PDFsharp reads, draws and saves; the signature is made in
// Security/PdfSignature.cs and Security/CmsSigner.cs.
// Units and origin: page sizes and signature bounds are in PDF points (1/72 inch), measured from the
// top-left corner of the page with y growing downwards.
using System.Drawing;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Pdf.IO;
using Spire.Pdf.Security;

namespace Spire.Pdf
{
    public class PdfDocument
    {
        private const string EvaluationNotice = "Evaluation copy: created with an unlicensed Spire.PDF stand-in";
        private PdfSharp.Pdf.PdfDocument document;

        /// <summary>The pages of the loaded document.</summary>
        public PdfPageCollection Pages { get; private set; }

        /// <summary>Set by the PdfSignature made for this document; signed on SaveToFile.</summary>
        internal PdfSignature Signature { get; set; }

        /// <summary>
        /// Reads the whole file into memory first, so the document can later be saved onto the same
        /// path.
        /// </summary>
        public void LoadFromFile(string filename)
        {
            document = PdfReader.Open(new MemoryStream(File.ReadAllBytes(filename)), PdfDocumentOpenMode.Modify);
            Pages = new PdfPageCollection(document);
        }

        /// <summary>
        /// Writes the document; with a signature, the written file is signed. No licence key is
        /// accepted, so every page first gets the evaluation notice, before it is signed.
        /// </summary>
        public void SaveToFile(string filename)
        {
            MarkUnlicensed();
            Signature?.Prepare(document);
            using (var output = new MemoryStream())
            {
                document.Save(output, false);
                File.WriteAllBytes(filename, output.ToArray());
            }
        }

        /// <summary>Draws the one-line evaluation notice at the top of each page.</summary>
        private void MarkUnlicensed()
        {
            SystemFontResolver.Install();
            var font = new XFont(SystemFontResolver.FamilyName, 8);
            foreach (PdfSharp.Pdf.PdfPage page in document.Pages)
            {
                using (var gfx = XGraphics.FromPdfPage(page, XGraphicsPdfPageOptions.Append))
                {
                    gfx.DrawString(EvaluationNotice, font, XBrushes.Red, new XPoint(4, 4), XStringFormats.TopLeft);
                }
            }
        }

        public void Close()
        {
            document?.Close();
            document = null;
            Pages = null;
        }
    }

    public class PdfPageCollection
    {
        private readonly PdfSharp.Pdf.PdfDocument document;

        internal PdfPageCollection(PdfSharp.Pdf.PdfDocument document)
        {
            this.document = document;
        }

        public int Count => document.PageCount;

        public PdfPageBase this[int index] => new PdfPageBase(document.Pages[index], index);
    }

    public class PdfPageBase
    {
        internal PdfPageBase(PdfSharp.Pdf.PdfPage page, int index)
        {
            Page = page;
            Index = index;
        }

        internal PdfSharp.Pdf.PdfPage Page { get; }

        internal int Index { get; }

        /// <summary>Width and height of the page in points.</summary>
        public SizeF Size => new SizeF((float)Page.Width.Point, (float)Page.Height.Point);
    }
}
