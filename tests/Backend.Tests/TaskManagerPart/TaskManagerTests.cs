/*
 * Tests the task manager's update check, its update-now download and notification, and the Utils
 * helpers for copying versioned files and feeding a child process over a named pipe. The class
 * joins the server collection, so the update endpoints reach the fixture's server. Each test
 * switches the current culture to es-AR and Dispose restores it. Each test instance also gets its
 * own temp folder, removed in Dispose. Child programs and versioned libraries are compiled from
 * source with CSharpCodeProvider, and Trace output is gathered by a listener to find the installer
 * path.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CymeDex;
using Microsoft.CSharp;
using Newtonsoft.Json.Linq;
using NotificationModel = RecibosLink.HelperClasses.NotificationModel;
using SOLRIFEN.Drivers.TaskManager;
using Xunit;
using TaskManagerInstance = SOLRIFEN.Drivers.TaskManager.TaskManager;

namespace Backend.Tests.TaskManagerPart
{
    /// <summary>
    /// The program's jobs that name no WPF type: the update check, update now and its notification,
    /// Exit's cancellation, and the public Utils calls. Files are the tests' own; the child process
    /// and the versioned libraries are compiled here.
    /// </summary>
    [Collection("server")]
    public class TaskManagerTests : IDisposable
    {
        private readonly ServerFixture server;
        /// <summary>
        /// A GUID in the name gives every test instance, and so every test, its own folder.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "backend-tests-008-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Field initialisers run before the constructor body, so this holds the culture from
        /// before the switch to es-AR, and Dispose puts it back.
        /// </summary>
        private readonly CultureInfo culture = CultureInfo.CurrentCulture;

        static TaskManagerTests()
        {
            // The tests' registry key, set before AuthorizationSingleton starts watching it.
            RegistryAccessor.RootRegistryKey = @"Software\Backend.Tests\CymeDex";
        }

        public TaskManagerTests(ServerFixture server)
        {
            this.server = server;
            Directory.CreateDirectory(dir);
            // The release is published for es-AR (seed.json); the endpoints take the current culture.
            CultureInfo.CurrentCulture = new CultureInfo("es-AR");
        }

        public void Dispose()
        {
            CultureInfo.CurrentCulture = culture;
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Collects each traced message; Write takes a lock on the list so writes from different
        /// threads don't interleave.
        /// </summary>
        private class Lines : TraceListener
        {
            public readonly List<string> All = new List<string>();
            public override void Write(string message) { lock (All) All.Add(message); }
            /// <summary>
            /// WriteLine adds the message the same way as Write, so each entry holds one call's
            /// text.
            /// </summary>
            public override void WriteLine(string message) => Write(message);
        }

        private static string Compile(string path, string source)
        {
            using (var provider = new CSharpCodeProvider())
            {
                // A path ending in .exe gives an executable and any other path a library; only
                // System and System.Core are referenced, so the sources must use nothing else.
                var options = new CompilerParameters { OutputAssembly = path, GenerateExecutable = path.EndsWith(".exe") };
                options.ReferencedAssemblies.AddRange(new[] { "System.dll", "System.Core.dll" });
                var result = provider.CompileAssemblyFromSource(options, source);
                // Compiler errors are joined into the assertion message, so a failed build shows
                // the reason.
                Assert.False(result.Errors.HasErrors, string.Join("\n", result.Errors.Cast<CompilerError>()));
                return path;
            }
        }

        [Fact]
        public void UpdateAvailable_OnlyForANewerReachableVersion()
        {
            var release = (JObject)server.Server.State.Seed["release"];
            var seeded = (string)release["version"];
            // The seeded release has to be newer than the running version, or the first check
            // could not be true.
            Assert.True(new Version(seeded) > TaskManagerInstance.Instance.Version);
            Assert.True(Utils.UpdateAvailable());

            // Setting the seed to the running version makes the check false, and the finally block
            // restores it for later tests on the shared server.
            release["version"] = TaskManagerInstance.Instance.Version.ToString();
            try { Assert.False(Utils.UpdateAvailable()); }
            finally { release["version"] = seeded; }

            // With a domain nothing answers on, the check returns false rather than throwing; the
            // domain is cleared afterwards.
            AuthorizationSingleton.Instance.Domain = "http://127.0.0.1:1";
            try { Assert.False(Utils.UpdateAvailable()); }
            finally { AuthorizationSingleton.Instance.Domain = null; }
        }

        [Fact]
        public async Task NewerVersion_IsAnnouncedThroughShowNotification()
        {
            TaskEventArgs shown = null;
            // The handler keeps the last event args raised during the check, and it is detached in
            // finally so later notifications are not caught.
            EventHandler<TaskEventArgs> handler = (sender, e) => shown = e;
            TaskEventManager.ShowNotification += handler;
            try
            {
                await TaskManagerInstance.Instance.CheckForUpdate();
            }
            finally
            {
                TaskEventManager.ShowNotification -= handler;
            }

            // The event data is a NotificationModel carrying the title and the body text.
            var notification = Assert.IsType<NotificationModel>(shown.Data);
            Assert.Equal("Payslip Signing", notification.Title);
            Assert.Equal("Payslip Signing: a new version is available", notification.BodyMessage);
        }

        [Fact]
        public void UpdateNow_DownloadsTheInstallerAndHandsItOn()
        {
            var taskManager = TaskManagerInstance.Instance;
            var lines = new Lines();
            // The listener is attached only around the publish, so lines traced elsewhere are not
            // gathered.
            Trace.Listeners.Add(lines);
            try
            {
                // The stand-in's installer is a text file; Mono has no msiexec, so nothing is run.
                TaskEventManager.PublishEvent(TaskEventManager.TaskEvents.UpdateNowEvent, this, new TaskEventArgs());
            }
            finally
            {
                Trace.Listeners.Remove(lines);
            }

            // Finds the single trace line containing "Starting installer [" and takes the rest
            // without the closing bracket; for example "Starting installer [/tmp/a.msi]" gives
            // /tmp/a.msi, and Single fails if there is no such line or more than one.
            var installer = lines.All.Select(l => l.Split(new[] { "Starting installer [" }, StringSplitOptions.None))
                .Where(p => p.Length == 2).Select(p => p[1].TrimEnd(']')).Single();
            // The downloaded file's text carries the seeded release version and es_ar, matching
            // the culture set in the constructor.
            Assert.Equal($"Stand-in installer recibos_link_installer {server.Server.State.Seed["release"]["version"]} es_ar", File.ReadAllText(installer));
            File.Delete(installer);
        }

        [Fact]
        public void CopyFile_CopiesANewVersionOnceAndRemovesTheOldVersionFolder()
        {
            // An eight-character tag makes the version strings and the destination folder unique
            // to this run.
            var tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            // Each library is a tiny assembly that differs from the other only in its
            // informational version attribute.
            string Library(string version) => Compile(Path.Combine(dir, version + ".dll"),
                $"[assembly: System.Reflection.AssemblyInformationalVersion(\"{version}\")] class C {{ }}");
            var oldVersion = Library("1.0.0-t" + tag);
            var newVersion = Library("2.0.0-t" + tag);
            var dest = Utils.GetTempPath(Path.Combine("backend-tests-" + tag, "Library.dll"));
            try
            {
                // The destination does not exist yet, so CopyFile copies the file and returns the
                // destination path.
                Assert.Equal(dest, Utils.CopyFile(oldVersion, dest, true));
                Assert.Equal(File.ReadAllBytes(oldVersion), File.ReadAllBytes(dest));

                // Four appended bytes mark the copy; copying the same version again leaves it
                // alone, so the file stays four bytes longer than the source.
                File.AppendAllText(dest, "mark");
                Utils.CopyFile(oldVersion, dest, true);
                Assert.Equal(new FileInfo(oldVersion).Length + 4, new FileInfo(dest).Length);

                // A temp folder named after the old version exists before the newer copy, and
                // after it the file is replaced and that folder is gone.
                var oldFolder = Directory.CreateDirectory(Utils.GetTempPath("1.0.0-t" + tag)).FullName;
                Utils.CopyFile(newVersion, dest, true);
                Assert.Equal(File.ReadAllBytes(newVersion), File.ReadAllBytes(dest));
                Assert.False(Directory.Exists(oldFolder));
            }
            finally
            {
                // Removes the tagged folder under the Utils temp path, which holds the copied
                // library.
                Directory.Delete(Path.GetDirectoryName(dest), true);
            }
        }

        [Fact]
        public void DumpDataToUIProcess_FeedsTheChildOverThePipe()
        {
            // The child builds the pipe name from its pipename: argument plus "_" and its own
            // process id. It asks SIZE and gets back "SIZE:n", where Substring(5) takes the n. It
            // then asks DATA and reads until n characters arrive. Finally it writes its arguments,
            // the size reply and the data to a .part file and renames it, so the test never reads
            // a half-written output.
            var child = Compile(Path.Combine(dir, "child.exe"), @"
using System; using System.IO; using System.IO.Pipes; using System.Diagnostics;
class Child {
    static void Main(string[] args) {
        var name = args[0].Substring(""pipename:"".Length) + ""_"" + Process.GetCurrentProcess().Id;
        using (var pipe = new NamedPipeClientStream(""."", name, PipeDirection.InOut)) {
            pipe.Connect(5000);
            var reader = new StreamReader(pipe); var writer = new StreamWriter(pipe) { AutoFlush = true };
            var buffer = new char[256];
            writer.Write(""SIZE"");
            var size = new string(buffer, 0, reader.Read(buffer, 0, buffer.Length));
            writer.Write(""DATA"");
            var data = """";
            while (data.Length < int.Parse(size.Substring(5))) data += new string(buffer, 0, reader.Read(buffer, 0, buffer.Length));
            var output = typeof(Child).Assembly.Location + "".out"";
            File.WriteAllText(output + "".part"", string.Join("" "", args) + ""\n"" + size + ""\n"" + data);
            File.Move(output + "".part"", output);
        }
    }
}");
            // A random suffix keeps the pipe name from clashing with other runs.
            var pipeName = "backendtests" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // DumpDataToUIProcess returns true once the child has started, while the exchange may
            // still be going on, so the test polls for the output file.
            Assert.True(Utils.DumpDataToUIProcess(child, pipeName, "signer", "{\"hello\":\"pipe\"}"));

            var output = child + ".out";
            // Waits at most 100 times 100 ms, ten seconds, for the renamed output file.
            for (var i = 0; i < 100 && !File.Exists(output); i++)
                Thread.Sleep(100);
            // Checks the arguments the child received, including the server root, and the size
            // reply: {"hello":"pipe"} is 16 characters, so the reply reads SIZE:16.
            Assert.Equal($"pipename:{pipeName} uicomponent:signer server:{server.Root}\nSIZE:16\n{{\"hello\":\"pipe\"}}", File.ReadAllText(output));
        }

        [Fact]
        public void DumpDataToUIProcess_OutlivesAChildThatAsksAfterTheWait()
        {
            // One program in two roles. As the host it runs DumpDataToUIProcess as the program does, where an
            // exception on a thread-pool thread ends the process (the test runner lets such threads die quietly).
            // As the child it connects and asks nothing, so the host's 5 s wait ends mid-exchange.
            var program = Compile(Path.Combine(dir, "late.exe"), @"
using System; using System.IO.Pipes; using System.Diagnostics; using System.Reflection; using System.Threading;
class Late {
    static int Main(string[] args) {
        if (!args[0].StartsWith(""pipename:"")) {
            var utils = Assembly.LoadFrom(args[0]).GetType(""SOLRIFEN.Drivers.TaskManager.Utils"");
            var started = utils.GetMethod(""DumpDataToUIProcess"").Invoke(null, new object[] { typeof(Late).Assembly.Location, ""backendtests"" + Process.GetCurrentProcess().Id, null, ""{}"" });
            Thread.Sleep(1000);
            return (bool)started ? 0 : 1;
        }
        using (var pipe = new NamedPipeClientStream(""."", args[0].Substring(""pipename:"".Length) + ""_"" + Process.GetCurrentProcess().Id, PipeDirection.InOut)) {
            pipe.Connect(5000);
            pipe.Read(new byte[4], 0, 4);
        }
        return 0;
    }
}");
            // The quoted assembly path is one argument that does not start with pipename:, so the
            // program takes the host role. The 30 s limit covers the host's 5 s wait and its 1 s
            // sleep, and exit code 0 means no exception ended the host and the child did start.
            using (var host = Process.Start(new ProcessStartInfo(program, "\"" + typeof(Utils).Assembly.Location + "\"") { UseShellExecute = false }))
            {
                Assert.True(host.WaitForExit(30000));
                Assert.Equal(0, host.ExitCode);
            }
        }
    }
}
