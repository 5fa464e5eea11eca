// Stand-in replacement for the Spire.PDF library, which no package registry serves (see README.md):
// it hands the work to PDFsharp and BouncyCastle.
// PDFsharp needs a font resolver to draw text: this one serves one TrueType font found on the
// system (the Windows fonts folder or /usr/share/fonts) for every family asked for.
using System;
using System.IO;
using System.Linq;
using PdfSharp.Fonts;

namespace Spire.Pdf
{
    internal sealed class SystemFontResolver : IFontResolver
    {
        public const string FamilyName = "Arial";
        private static readonly object Sync = new object();
        private static readonly string[] Preferred = { "arial.ttf", "DejaVuSans.ttf", "LiberationSans-Regular.ttf" };
        private byte[] font;

        /// <summary>Sets this resolver unless the program has set one already.</summary>
        public static void Install()
        {
            lock (Sync)
            {
                if (GlobalFontSettings.FontResolver == null)
                {
                    GlobalFontSettings.FontResolver = new SystemFontResolver();
                }
            }
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
        {
            return new FontResolverInfo("system-font");
        }

        public byte[] GetFont(string faceName)
        {
            lock (Sync)
            {
                return font ?? (font = File.ReadAllBytes(FindFont()));
            }
        }

        private static string FindFont()
        {
            var folders = new[] { Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "/usr/share/fonts" }
                .Where(folder => !string.IsNullOrEmpty(folder) && Directory.Exists(folder));
            var files = folders
                .SelectMany(folder => Directory.GetFiles(folder, "*.ttf", SearchOption.AllDirectories))
                .ToList();
            return Preferred
                .Select(name => files.FirstOrDefault(file => string.Equals(Path.GetFileName(file), name, StringComparison.OrdinalIgnoreCase)))
                .FirstOrDefault(file => file != null)
                ?? files.FirstOrDefault()
                ?? throw new FileNotFoundException("No TrueType font found to draw the signature text.");
        }
    }
}
