using System;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CymeDex;
using CymeDex.DMS;
using CymeDex.DMS.CertificatePassword;
using CymeDex.DMS.CertificateSchema;
using CymeDex.DMS.DTOs;
using CymeDex.DMS.Login;
using CymeDex.DMS.Login.interfaces;
using CymeDex.SecurityServices;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Backend.Tests.CymeDexPart
{
    /// <summary>
    /// Sign-in, token, endpoints, registry and view models of 005 against the stand-in server. The
    /// registry root is a test key of its own. Mono has no ProtectedMemory, so the sign-in tests hand
    /// CreateToken a login model of their own.
    /// </summary>
    [Collection("server")]
    public class CymeDexTests
    {
        private const string Employer = "employer@example.com", Employee = "employee@example.com";
        private const string HomeCompany = "c0a80001-0000-4000-8000-000000000001", LinkedCompany = "c0a80001-0000-4000-8000-000000000002";

        private readonly ServerFixture server;
        private readonly AuthorizationSingleton auth;

        private class TestLogin : ILoginModel
        {
            public string Username { get; set; }
            public string Password { get; set; }
            public bool Saved { get; private set; }
            public void SaveToRegistry() => Saved = true;
        }

        /// <summary>
        /// Runs once before any test. It points the registry root at a test key and empties that
        /// tree; false keeps DeleteSubKeyTree from throwing when the key is absent.
        /// </summary>
        static CymeDexTests()
        {
            RegistryAccessor.RootRegistryKey = @"Software\Backend.Tests\CymeDex";
            // Direct registry access here takes RegistryAccessor.Sync as well.
            lock (RegistryAccessor.Sync)
                Registry.CurrentUser.DeleteSubKeyTree(RegistryAccessor.RootRegistryKey, false);
        }

        /// <summary>
        /// xUnit builds a new instance for each test, but AuthorizationSingleton.Instance is
        /// shared. So CompanyId and the stored password value "Chloride" are cleared before each
        /// test.
        /// </summary>
        public CymeDexTests(ServerFixture server)
        {
            this.server = server;
            auth = AuthorizationSingleton.Instance;
            auth.CompanyId = null;
            RegistryAccessor.RemoveFromRegistry("Chloride");
        }

        private JObject SeededUser(string username) => server.Server.State.FindUser(username);

        private static TestLogin Login(string username, string password) => new TestLogin { Username = username, Password = password };

        [Fact]
        public async Task SignInChecksTheTokenAndDeletesIt()
        {
            // a link names the company: the employee's own, reached through its home account
            auth.CompanyId = HomeCompany;
            var login = Login(Employee, "Employee-1");
            await auth.CreateToken(login);
            // Only a sign-in that succeeds saves the login model.
            Assert.True(login.Saved);
            // The token is kept in the registry under "UDSLongToken".
            Assert.Equal(auth.AuthorizationToken, RegistryAccessor.ReadFromRegistry("UDSLongToken"));
            Assert.True(await auth.IsTokenValid());
            Assert.Equal((string)SeededUser(Employee)["userId"], auth.UserId);
            var contactId = SecurityEndpoints.GetSessionBindings().ApplicationConfiguration["ContactId"];
            Assert.Equal((string)SeededUser(Employee)["contactId"], contactId);
            var contact = new HttpClientWrapper().Get<Contact>($"{SaMBaEndpoint.Domain}/api/samba-contact/v1/contacts/{contactId}");
            Assert.Equal("20-30123456-5", contact.NationalIdentitiesExpanded[0].Identity);

            var link = await SecurityEndpoints.CreateUrlSessionToken("/core/home.htm", true);
            // The link is made of the server root, /sso/StaffApplication, the token and the path.
            Assert.StartsWith(server.Root + "/sso/StaffApplication?token=", link);
            Assert.EndsWith("&path=/core/home.htm", link);

            auth.DeleteToken();
            Assert.Null(RegistryAccessor.ReadFromRegistry("UDSLongToken"));
            // After DeleteToken the registry value, the validity and UserId are all gone.
            Assert.False(SecurityEndpoints.CurrentTokenIsValid());
            Assert.False(await auth.IsTokenValid());
            Assert.Null(auth.UserId);
        }

        [Fact]
        public async Task CompanyIdSwitchesToTheLinkedAccountSession()
        {
            auth.CompanyId = LinkedCompany;
            await auth.CreateToken(Login(Employer, "Employer-1"));
            Assert.Equal(LinkedCompany, SecurityEndpoints.GetSessionBindings().CompanyId);
            // The linked company maps to its own account id. A company with no link gives null.
            Assert.Equal("1a1a1a1a-0000-4000-8000-000000000002", SecurityEndpoints.GetLinkedAccountsByCompanyId(LinkedCompany));
            Assert.Null(SecurityEndpoints.GetLinkedAccountsByCompanyId("c0a80001-0000-4000-8000-000000000009"));
            Assert.True(await auth.IsTokenValid());
        }

        [Fact]
        public async Task SsoWithoutAnAnswerGivesNoLink()
        {
            // This route answers with an empty body, which CreateUrlSessionToken turns into null.
            server.Server.Map("POST", "/no-answer/api/security/v1/sso", r => StandInServer.Response.Empty(), false);
            auth.Domain = server.Root + "/no-answer";
            try
            {
                Assert.Null(await SecurityEndpoints.CreateUrlSessionToken("/core/home.htm", true));
            }
            finally
            {
                // Domain is reset so later tests reach the server root again.
                auth.Domain = null;
            }
        }

        [Fact]
        public async Task FailedSignInsSaveNothingAndDropTheToken()
        {
            var wrong = Login(Employer, "wrong");
            // ThrowsAsync<Exception> wants exactly Exception, not a subtype. Nothing is saved and
            // no token is left.
            await Assert.ThrowsAsync<Exception>(() => auth.CreateToken(wrong));
            Assert.False(wrong.Saved);
            Assert.Null(RegistryAccessor.ReadFromRegistry("UDSLongToken"));

            // the employee has no account for the linked company
            auth.CompanyId = LinkedCompany;
            var unlinked = Login(Employee, "Employee-1");
            // The employee's password is right, but with no account for the linked company the
            // sign-in still fails.
            await Assert.ThrowsAsync<Exception>(() => auth.CreateToken(unlinked));
            Assert.False(unlinked.Saved);
            Assert.Null(RegistryAccessor.ReadFromRegistry("UDSLongToken"));
        }

        [Fact]
        public async Task UnknownOrExpiredTokensAreNotValid()
        {
            // A token the server does not know is not valid and leaves no UserId.
            auth.OverrideToken("unknown-token");
            Assert.False(await auth.IsTokenValid());
            Assert.Null(auth.UserId);

            await auth.CreateToken(Login(Employer, "Employer-1"));
            Assert.True(SecurityEndpoints.CurrentTokenIsValid());
            // Ending the session on the server is enough: validity becomes null even though the
            // token is still held.
            server.Server.State.EndSession(auth.AuthorizationToken);
            Assert.Null(SecurityEndpoints.GetCurrentTokenValidity());
            Assert.False(await auth.IsTokenValid());
        }

        [Fact]
        public async Task TokenWrittenElsewhereIsFollowed()
        {
            await auth.CreateToken(Login(Employer, "Employer-1"));
            var changed = new ManualResetEventSlim();
            var watcher = new RegistryChangeWatcher(RegistryChangeWatcher.RootHKey.HKeyCurrentUser, RegistryAccessor.RootRegistryKey);
            watcher.Changed += (sender, e) =>
            {
                // Stop ends the watcher after the first change.
                e.Stop = true;
                changed.Set();
            };
            watcher.Start();

            RegistryAccessor.WriteToRegistry("UDSLongToken", "written-elsewhere");
            Assert.True(changed.Wait(5000));
            // The singleton picks up the new token on its own. This waits up to 50 × 100 ms = 5 s
            // for it.
            for (var i = 0; i < 50 && auth.AuthorizationToken != "written-elsewhere"; i++)
                Thread.Sleep(100);
            Assert.Equal("written-elsewhere", auth.AuthorizationToken);
            auth.DeleteToken();
        }

        [Fact]
        public void VersionAndInstallerAreDownloadedForTheCulture()
        {
            var version = (string)server.Server.State.Seed["release"]["version"];
            var culture = CultureInfo.CurrentCulture;
            // GetVersion runs under es-AR, and the old culture is restored even if it throws.
            CultureInfo.CurrentCulture = new CultureInfo("es-AR");
            try
            {
                Assert.Equal(new Version(version), PrintEndpoints.GetVersion());
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }

            var file = PrintEndpoints.GetInstallerPackageFile(new CultureInfo("es-AR"));
            // The downloaded file ends with the version and the culture written as "es_ar".
            Assert.EndsWith(version + " es_ar", File.ReadAllText(file));
            File.Delete(file);
            // A culture with no installer gives null.
            Assert.Null(PrintEndpoints.GetInstallerPackageFile(new CultureInfo("fr-FR")));
        }

        [Fact]
        public void LoginModelKeepsUsernameAndProtectedPasswordInTheRegistry()
        {
            var model = new LoginModel { Username = Employee };
            // Setting Username writes it to the registry at once.
            Assert.Equal(Employee, RegistryAccessor.ReadFromRegistry("Username"));
            Assert.Equal(Employee, LoginModel.CreateFromRegistry().Username);

            // "Employee-1" in UTF-16 is 20 bytes, followed here by 12 zero bytes to make 32.
            var padded = new byte[32];
            Encoding.Unicode.GetBytes("Employee-1").CopyTo(padded, 0);
            SecurityManager.WritePassToRegistry(padded);
            lock (RegistryAccessor.Sync)
            using (var key = Registry.CurrentUser.OpenSubKey(RegistryAccessor.RootRegistryKey))
                Assert.NotEqual(padded, (byte[])key.GetValue("Chloride"));
            Assert.Equal(padded, SecurityManager.ReadPassFromRegistry());

            // without a password, saving removes the stored one
            model.SaveToRegistry();
            Assert.Null(SecurityManager.ReadPassFromRegistry());
            model.Username = null;
            // A null Username removes the registry value.
            Assert.Null(RegistryAccessor.ReadFromRegistry("Username"));
        }

        [Fact]
        public void ViewModelCommandsRaiseTheirEvents()
        {
            var login = new LoginViewModel();
            LoginEventArgs failed = null;
            var failures = 0;
            login.LoginFail += (s, e) => { failures++; failed = e; };
            // An empty username fails with no call made. LoginFail is raised once with null args,
            // and LoginError holds the "CompleteAllFields" resource.
            login.Username = "";
            login.LoginCommand.Execute(null);
            Assert.Equal(1, failures);
            Assert.Null(failed);
            Assert.Equal(new ResourceManager("CymeDex.Properties.Resources", typeof(LoginModel).Assembly).GetString("CompleteAllFields"), login.LoginError);

            var certPass = new CertPassViewModel();
            string submitted = null;
            var cancelled = false;
            certPass.SubmitSuccessful += (s, e) => submitted = e.CertPass;
            // Cancel is raised with null args, and the command's argument is ignored.
            certPass.Cancel += (s, e) => cancelled = e == null;
            certPass.SubmitCommand.Execute("secret");
            certPass.CancelCommand.Execute("ignored");
            Assert.Equal("secret", submitted);
            Assert.True(cancelled);

            var schema = new CertSchemaViewModel();
            string chosen = null;
            cancelled = false;
            schema.SubmitSuccessful += (s, e) => chosen = e.CertSchema;
            schema.Cancel += (s, e) => cancelled = e == null;
            // The command's parameter is passed on as CertSchema.
            schema.SubmitCommand.Execute("3");
            schema.CancelCommand.Execute(null);
            Assert.Equal("3", chosen);
            Assert.True(cancelled);
        }
    }
}
