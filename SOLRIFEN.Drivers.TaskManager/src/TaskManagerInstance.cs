using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using RecibosLink.HelperClasses;
using TaskManager.Properties;

namespace SOLRIFEN.Drivers.TaskManager
{
    /// <summary>
    /// The program's one task manager: holds the cancellation that Exit requests and Form1 polls,
    /// knows the installed version, installs an update on UpdateNowEvent and announces a newer
    /// version through ShowNotification.
    /// </summary>
    public class TaskManager
    {
        private readonly CancellationTokenSource _cancellation = new CancellationTokenSource();

        public static TaskManager Instance { get; } = new TaskManager();

        private TaskManager()
        {
            TaskEventManager.UpdateNowEvent += OnUpdateNow;
        }

        public CancellationToken Token => _cancellation.Token;

        /// <summary>The version of the installed program: that of this assembly.</summary>
        public Version Version => typeof(TaskManager).Assembly.GetName().Version;

        public void Cancel() => _cancellation.Cancel();

        /// <summary>
        /// Checks for a newer version off the calling thread. When one is found, ShowNotification is
        /// raised through the calling thread's synchronization context (the UI thread in the
        /// program).
        /// </summary>
        public Task CheckForUpdate()
        {
            var context = SynchronizationContext.Current ?? new SynchronizationContext();
            return Task.Run(() =>
            {
                if (!Utils.UpdateAvailable())
                    return;
                var notification = new NotificationModel
                {
                    Title = Resources.ApplicationName,
                    BodyMessage = string.Format(Resources.NotifyIconUpdateAvailable, Resources.ApplicationName),
                    Icon = ToolTipIcon.Info,
                    ShowTimeSpan = TimeSpan.FromSeconds(10)
                };
                context.Send(_ => TaskEventManager.PublishEvent(TaskEventManager.TaskEvents.ShowNotificationEvent, this,
                    new TaskEventArgs { Data = notification }), null);
            });
        }

        /// <summary>
        /// Downloads the installer for the current culture and hands it to the Windows Installer.
        /// </summary>
        private void OnUpdateNow(object sender, TaskEventArgs e)
        {
            var installer = CymeDex.DMS.PrintEndpoints.GetInstallerPackageFile(CultureInfo.CurrentCulture);
            if (installer == null)
            {
                Log.Instance.WriteWithMethodName("ERROR - the installer could not be downloaded", nameof(OnUpdateNow));
                return;
            }

            Log.Instance.WriteWithMethodName($"Starting installer [{installer}]", nameof(OnUpdateNow));
            try
            {
                // The downloaded file is a temp file without the .msi extension, so it is passed to
                // msiexec rather than opened through the shell.
                Process.Start(new ProcessStartInfo("msiexec", $"/i \"{installer}\"") { UseShellExecute = false });
            }
            catch (Exception ex)
            {
                Log.Instance.WriteWithMethodName($"ERROR - the installer could not be started: {ex.Message}", nameof(OnUpdateNow));
            }
        }
    }
}
