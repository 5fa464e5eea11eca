/*
 * Shared helpers for the client tests: a subclass that exposes protected client members, a
 * SignInAs that sets the process-wide credentials, and builders for temp folders, a one-page PDF
 * and a zip of such PDFs. Every temp folder sits under one per-process root, which is deleted when
 * the domain unloads or the process exits.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using Ionic.Zip;
using MelvaBex.SambaClientInterface;
using MelvaBex.SambaClientInterface.Dtos;

namespace Backend.Tests.Samba
{
    /// <summary>Reaches the protected members of the clients, as a subclass in the caller's code would.</summary>
    public class PayslipsProbe : SambaPayslips
    {
        /// <summary>
        /// Forwards to the protected token check; useCredentials chooses between signing in with
        /// the stored credentials and checking the given token.
        /// </summary>
        public string Validate(bool useCredentials, string token) => GetValidateToken(useCredentials, token);
        public SessionBindings Bindings => SessionBindings;
        public HttpClient Client(Uri uri) => GetHttpClient(uri);
    }

    public static class SambaTestKit
    {
        public const string Employer = "employer@example.com";
        public const string Employee = "employee@example.com";
        public const string Viewer = "viewer@example.com";

        /// <summary>Sets the process-wide credentials the clients sign in with.</summary>
        public static void SignInAs(string user, string password = null)
        {
            SambaCredentials.Instance.UserEmail = user;
            // With no password given, each known user gets its own password; any other user gets
            // the viewer's.
            SambaCredentials.Instance.UserPass = password ?? (user == Employer ? "Employer-1" : user == Employee ? "Employee-1" : "Viewer-1");
        }

        /// <summary>The tests' own temp folder, one per test process, removed when the process ends.</summary>
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "backend-tests-003-" + Process.GetCurrentProcess().Id);

        /// <summary>
        /// The cleanup is hooked to both DomainUnload and ProcessExit so the root is removed
        /// whichever one the host raises, and the Exists check lets the second call do nothing.
        /// </summary>
        static SambaTestKit()
        {
            EventHandler remove = (sender, e) => { if (Directory.Exists(Root)) Directory.Delete(Root, true); };
            AppDomain.CurrentDomain.DomainUnload += remove;
            AppDomain.CurrentDomain.ProcessExit += remove;
        }

        public static string TempDir()
        {
            // A random file name under the root gives each caller a folder of its own.
            var dir = Path.Combine(Root, Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>A one-page PDF (842 x 595 points).</summary>
        public static byte[] Pdf()
        {
            var document = new PdfSharp.Pdf.PdfDocument();
            var page = document.AddPage();
            page.Width = PdfSharp.Drawing.XUnit.FromPoint(842);
            page.Height = PdfSharp.Drawing.XUnit.FromPoint(595);
            using (var stream = new MemoryStream())
            {
                // Passing false leaves the stream open, so ToArray can still read it after the
                // save.
                document.Save(stream, false);
                return stream.ToArray();
            }
        }

        /// <summary>A zip holding a PDF under each name given.</summary>
        public static string Zip(string dir, params string[] names)
        {
            // The zip always has the same name, so each zip needs a fresh folder from TempDir.
            var path = Path.Combine(dir, "payslips.zip");
            using (var zip = new ZipFile())
            {
                foreach (var name in names)
                    zip.AddEntry(name, Pdf());
                zip.Save(path);
            }
            return path;
        }
    }
}
