using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using RecibosLink;

namespace SOLRIFEN.Drivers.TaskManager
{
    /// <summary>
    /// The program's start: TaskManager.exe [samba:&lt;action&gt;:&lt;base64 JSON&gt;]. One instance
    /// runs per user; a later start hands its link over a named pipe to it and exits.
    /// </summary>
    public static class Program
    {
        private static readonly string InstanceName = "SOLRIFEN.Drivers.TaskManager." + Environment.UserName;

        [STAThread]
        public static void Main(string[] args)
        {
            var link = args.Length > 0 ? args[0] : "";

            using (var mutex = new Mutex(true, InstanceName, out bool firstInstance))
            {
                if (!firstInstance)
                {
                    if (link != "")
                        HandOver(link);
                    return;
                }

                // Application.Current must exist for the view models and the controller; the
                // WinForms loop below runs the thread, so a WPF shutdown ends that loop.
                var application = new System.Windows.Application { ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown };
                application.Exit += (sender, e) => System.Windows.Forms.Application.ExitThread();

                var model = new MainModel();
                var view = new MainView();
                var controller = new MainController(view, model);
                // The form starts in the tray; the view shows it when the login or a job needs it.
                var form = new Form1(TaskManager.Instance.Token, view, controller, true);

                ListenForLinks(SynchronizationContext.Current, controller);

                controller.Run(link);
                if (link != "")
                    controller.HandleProtocolFiring(link);
                TaskManager.Instance.CheckForUpdate();

                System.Windows.Forms.Application.Run(form);
            }
        }

        /// <summary>
        /// Receives the links of later starts, one per connection, and passes each to the
        /// controller on the UI thread.
        /// </summary>
        private static void ListenForLinks(SynchronizationContext uiContext, MainController controller)
        {
            new Thread(() =>
            {
                while (true)
                {
                    try
                    {
                        using (var pipe = new NamedPipeServerStream(InstanceName, PipeDirection.In))
                        {
                            pipe.WaitForConnection();
                            var link = new StreamReader(pipe, Encoding.UTF8).ReadToEnd();
                            if (link != "")
                                uiContext.Post(_ => controller.HandleProtocolFiring(link), null);
                        }
                    }
                    catch (IOException e)
                    {
                        Log.Instance.WriteWithMethodName("ERROR - link hand-over failed: " + e.Message, nameof(ListenForLinks));
                    }
                }
            }) { IsBackground = true }.Start();
        }

        private static void HandOver(string link)
        {
            using (var pipe = new NamedPipeClientStream(".", InstanceName, PipeDirection.Out))
            {
                pipe.Connect(5000);
                var bytes = Encoding.UTF8.GetBytes(link);
                pipe.Write(bytes, 0, bytes.Length);
            }
        }
    }
}
