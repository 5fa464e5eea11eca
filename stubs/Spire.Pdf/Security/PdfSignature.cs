// Stand-in replacement for the Spire.PDF library, which no package registry serves (see README.md):
// it hands the work to PDFsharp and BouncyCastle.
// Only the members this code base calls. On PdfDocument.SaveToFile, PDFsharp's signature handler
// writes the signature field on the page (in /AcroForm, /SigFlags 3), draws the box below and
// reserves /ByteRange and /Contents; CmsSigner fills /Contents with a detached PKCS#7 made by
// BouncyCastle (/Filter /Adobe.PPKLite, /SubFilter /adbe.pkcs7.detached).
// Bounds are in points from the top-left corner of the page, y growing downwards.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using PdfSharp.Drawing;
using PdfSharp.Pdf.Annotations;
using PdfSharp.Pdf.Signatures;

namespace Spire.Pdf.Security
{
    public class PdfSignature
    {
        private readonly PdfPageBase page;
        private readonly PdfCertificate certificate;

        /// <summary>
        /// The document is signed with this signature when it is saved. PDFsharp names the signature
        /// field itself ("Signature1"), so signatureName is not written.
        /// </summary>
        public PdfSignature(PdfDocument document, PdfPageBase page, PdfCertificate certificate, string signatureName)
        {
            this.page = page;
            this.certificate = certificate;
            document.Signature = this;
        }

        /// <summary>The visible box on the page.</summary>
        public RectangleF Bounds { get; set; }

        /// <summary>When true the box shows each label before its value; otherwise only the values.</summary>
        public bool IsTag { get; set; }

        public string DigitalSignerLable { get; set; }
        public string DigitalSigner { get; set; }
        public string DistinguishedName { get; set; }
        public string LocationInfoLabel { get; set; }
        public string LocationInfo { get; set; }
        public string ReasonLabel { get; set; }
        public string Reason { get; set; }
        public string DateLabel { get; set; }
        public DateTime Date { get; set; }
        public string ContactInfoLabel { get; set; }
        public string ContactInfo { get; set; }

        /// <summary>True asks for a certification (DocMDP) signature, which this stand-in does not write.</summary>
        public bool Certificated { get; set; }

        /// <summary>Permissions of a certified document; only meaningful with Certificated.</summary>
        public PdfCertificationFlags DocumentPermissions { get; set; }

        /// <summary>The box's lines: label (with IsTag) and value, for each value that is set.</summary>
        internal IEnumerable<string> GetLines()
        {
            var pairs = new[]
            {
                new[] { DigitalSignerLable, DigitalSigner },
                new[] { null, DistinguishedName },
                new[] { ReasonLabel, Reason },
                new[] { LocationInfoLabel, LocationInfo },
                new[] { ContactInfoLabel, ContactInfo },
                new[] { DateLabel, Date == default(DateTime) ? null : Date.ToString() },
            };
            return pairs
                .Where(pair => !string.IsNullOrEmpty(pair[1]))
                .SelectMany(pair => ((IsTag ? pair[0] : null) + pair[1]).Split('\n'))
                .Select(line => line.Trim())
                .Where(line => line.Length > 0);
        }

        /// <summary>Hands the signature to PDFsharp's handler; the next save signs the document.</summary>
        internal void Prepare(PdfSharp.Pdf.PdfDocument document)
        {
            SystemFontResolver.Install();
            var options = new DigitalSignatureOptions
            {
                PageIndex = page.Index,
                // PDFsharp takes the field's rectangle in PDF space: from the bottom-left corner.
                Rectangle = new XRect(Bounds.X, page.Size.Height - Bounds.Bottom, Bounds.Width, Bounds.Height),
                Reason = Reason,
                Location = LocationInfo,
                ContactInfo = ContactInfo,
                AppearanceHandler = new Appearance(this),
            };
            DigitalSignatureHandler.ForDocument(document, new CmsSigner(certificate), options);
        }

        /// <summary>Draws the lines in the box, in a font size that fits them.</summary>
        private sealed class Appearance : IAnnotationAppearanceHandler
        {
            private readonly PdfSignature signature;

            public Appearance(PdfSignature signature)
            {
                this.signature = signature;
            }

            /// <summary>Draws in the box's own space: rect gives its size, the origin is its top left.</summary>
            public void DrawAppearance(XGraphics gfx, XRect rect)
            {
                var lines = signature.GetLines().ToList();
                if (lines.Count == 0)
                {
                    return;
                }
                const double margin = 1.5;
                double size = Math.Min(8, (rect.Height - 2 * margin) / (lines.Count * 1.15));
                var font = new XFont(SystemFontResolver.FamilyName, size);
                double widest = lines.Max(line => gfx.MeasureString(line, font).Width);
                if (widest > rect.Width - 2 * margin)
                {
                    size *= (rect.Width - 2 * margin) / widest;
                    font = new XFont(SystemFontResolver.FamilyName, size);
                }
                for (int i = 0; i < lines.Count; i++)
                {
                    gfx.DrawString(lines[i], font, XBrushes.Black,
                        new XPoint(margin, margin + i * size * 1.15), XStringFormats.TopLeft);
                }
            }
        }
    }
}
