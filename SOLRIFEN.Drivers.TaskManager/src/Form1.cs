/*
 * Hosts a WPF view inside a WinForms window that lives in the system tray. The window starts shown
 * or hidden, is hidden rather than closed when the user closes it, and comes back from the tray
 * icon, its menu or the view's ShowUI event. Notifications published through TaskEventManager
 * appear one at a time as tray balloons, and how each ended is reported back through the model's
 * callback. A one-second timer watches the cancellation token and, once it is cancelled, asks
 * whether to force the form closed. Controller events minimize or restore the window only while it
 * is meant to be shown.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Threading;
using RecibosLink;
using TaskManager.Properties;
using RecibosLink.HelperClasses;
using System.Runtime.InteropServices;

namespace SOLRIFEN.Drivers.TaskManager
{
    public class Form1 : Form
    {

        public MainView _view;
        /// <summary>
        /// Last window state other than Minimized, kept by Form1_SizeChanged and used when
        /// restoring; before any size change it holds the enum default, Normal.
        /// </summary>
        private FormWindowState _previousWindowState;

        private MainController Controller { get; set; }

        /// <summary>
        /// Whether the user wants the window visible; Visible follows it in Form1_Shown and the
        /// open and close handlers, and MinimizeApp and MaximizeApp act only while it is true.
        /// </summary>
        private bool isShown;
        /// <summary>
        /// Set only on the timer path once the forced exit is confirmed; until then a user close
        /// just hides the window.
        /// </summary>
        private bool allowClosing = false;
        /// <summary>
        /// Non-null while a balloon is pending; a notification that arrives meanwhile is ignored.
        /// </summary>
        public NotificationModel CurrentNotification { get; set; }
        private CancellationToken CancelToken { get; set; }

        private System.ComponentModel.IContainer components;

        private NotifyIcon appIcon;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem openLocalDocumentsMenuItem;
        private ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.Timer timer1;

        private System.Windows.Forms.Integration.ElementHost elementHost1;
        private ToolStripMenuItem updateNowToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;

        [DllImport("user32.dll")]
        static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll", SetLastError = true)]
        static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

        [DllImport("user32.dll", SetLastError = true)]
        static extern bool AttachThreadInput(uint idAttach, uint idAttachTo, bool fAttach);

        [DllImport("user32.dll", SetLastError = true)]
        static extern bool BringWindowToTop(IntPtr hWnd);

        /// <summary>
        /// Both values compared below are thread IDs, the return value of GetWindowThreadProcessId.
        /// Attaching the foreground thread's input lets BringWindowToTop take effect while another
        /// application is in front. Detaching right after keeps the two threads from staying linked.
        /// </summary>
        public void BringToTop(IntPtr h)
        {
            uint uProcessID;
            uint foregroundThreadID = GetWindowThreadProcessId(GetForegroundWindow(), out uProcessID);
            uint windowThreadID = GetWindowThreadProcessId(h, out uProcessID);

            if (foregroundThreadID != windowThreadID)
            {
                AttachThreadInput(foregroundThreadID, windowThreadID, true);
                BringWindowToTop(h);
                AttachThreadInput(foregroundThreadID, windowThreadID, false);
            }
            else
            {
                BringWindowToTop(h);
            }
        }

        /// <summary>
        /// Controls whether the timer asks the force-exit question; the Exit menu item sets it back
        /// to true and declining the question sets it to false.
        /// </summary>
        private bool promptForExit = true;
        /// <summary>
        /// appIcon, elementHost1 and the menu items are created by InitializeComponent, so the
        /// lines that set them must stay below that call.
        /// </summary>
        public Form1(CancellationToken cancelToken, MainView view, MainController mainController, bool showHidden)
        {
            _view = view;
            Controller = mainController;
            Controller.MinimizeApp += MinimizeApp;
            Controller.MaximizeApp += MaximizeApp;

            _view.ShowUI += (sender, args) => { OpenLocalDocumentsToolStripMenuItem_Click(sender, args); };

            TaskEventManager.ShowNotification += TaskEventManagerOnShowNotification;
            CancelToken = cancelToken;

            InitializeComponent();
            appIcon.Text = global::TaskManager.Properties.Resources.ApplicationName;

            elementHost1.Child = _view;
            elementHost1.Dock = DockStyle.Fill;
            
            LoadStrings();

            // showHidden true leaves isShown false, so Form1_Shown keeps the window invisible and
            // only the tray icon appears.
            isShown = !showHidden;
        }

        /// <summary>
        /// Handlers are attached for every notification, so they are detached for every one; only
        /// a notification with a callback is told how it ended.
        /// </summary>
        void SendNotificationResultsAndClearBallonTip(NotificationModel.NotificationResult result)
        {
            if (CurrentNotification.ResultCallback != null)
            {
                CurrentNotification.ResultCallback(result);
            }
            appIcon.BalloonTipClicked -= AppIconOnBalloonTipClicked;
            appIcon.BalloonTipClosed -= AppIconOnBalloonTipClosed;
            // Clearing the model lets TaskEventManagerOnShowNotification accept the next
            // notification.
            CurrentNotification = null;
            appIcon.BalloonTipText = string.Empty;
            appIcon.BalloonTipTitle = string.Empty;
            appIcon.BalloonTipIcon = ToolTipIcon.None;
        }

        private void AppIconOnBalloonTipClosed(object sender, EventArgs eventArgs)
        {
            SendNotificationResultsAndClearBallonTip(NotificationModel.NotificationResult.NotificationClosed);
        }

        private void AppIconOnBalloonTipClicked(object sender, EventArgs eventArgs)
        {
            SendNotificationResultsAndClearBallonTip(NotificationModel.NotificationResult.NotificationClicked);
        }

        private void TaskEventManagerOnShowNotification(object sender, TaskEventArgs taskEventArgs)
        {
            // A notification published while another is pending is dropped, not queued.
            if (CurrentNotification != null)
                return;

            // Event data that is not a NotificationModel is ignored.
            var model = taskEventArgs.Data as NotificationModel;
            if (model != null)
            {
                appIcon.BalloonTipText = model.BodyMessage;
                appIcon.BalloonTipTitle = model.Title;
                appIcon.BalloonTipIcon = model.Icon;
                // The handlers clear CurrentNotification when the balloon closes or is clicked,
                // so they are attached whether or not the model has a callback.
                appIcon.BalloonTipClosed += AppIconOnBalloonTipClosed;
                appIcon.BalloonTipClicked += AppIconOnBalloonTipClicked;
                // The display time is passed in whole milliseconds, e.g. a 5 s ShowTimeSpan gives
                // 5000; Convert.ToInt32 rounds fractions and throws OverflowException past
                // Int32.MaxValue.
                appIcon.ShowBalloonTip(Convert.ToInt32(model.ShowTimeSpan.TotalMilliseconds));
                CurrentNotification = model;

                // The tray icon and tooltip switch to the update-available look and stay that way
                // after the balloon is cleared.
                appIcon.Icon = Resources.updateLogo;
                appIcon.Text = string.Format(Resources.NotifyIconUpdateAvailable, Resources.ApplicationName);
            }
        }

        private void LoadStrings()
        {
            Text = global::TaskManager.Properties.Resources.ApplicationName;
            openLocalDocumentsMenuItem.Text = global::TaskManager.Properties.Resources.OpenLocalDocuments;
            exitToolStripMenuItem.Text = global::TaskManager.Properties.Resources.Exit;
            updateNowToolStripMenuItem.Text = global::TaskManager.Properties.Resources.UpdateNow;
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // Places the form in the bottom-right corner of the work area, e.g. a work area ending
            // at 1920 by 1040 with a 581 by 400 form gives Left 1339 and Top 640.
            Rect workingArea = SystemParameters.WorkArea;
            Left = (int)workingArea.Right - Width;
            Top = (int)workingArea.Bottom - Height;
        }

        private void Form1_Shown(object sender, EventArgs e)
        {
            // The designer starts the form at Opacity 0, so until this runs it stays invisible
            // even while Visible is true; it becomes opaque only when it is meant to be shown.
            if (isShown && this.Opacity < 100)
                this.Opacity = 100.0;
            Visible = isShown;
        }

        private void Form1_Closing(object sender, FormClosingEventArgs e)
        {
            // A user close hides the window and cancels the close, so the tray app keeps running;
            // other reasons, such as Windows shutdown or Application.Exit, close it normally.
            if ((e.CloseReason == CloseReason.UserClosing) && !allowClosing)
            {
                isShown = false;
                Visible = false;
                e.Cancel = true;
            }
        }

        private void AppIconOnDoubleClick(object sender, EventArgs eventArgs)
        {
            OpenLocalDocumentsToolStripMenuItem_Click(sender, eventArgs);
        }

        private void OpenLocalDocumentsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Restores from minimized only if the window was already meant to be visible; a hidden
            // window is just made visible in its current state.
            if (isShown && WindowState == FormWindowState.Minimized)
                WindowState = _previousWindowState;
            isShown = true;
            Visible = isShown;
            if (this.Opacity < 100)
                this.Opacity = 100.0;
            // BringToTop raises the window even when another application has the foreground.
            BringToTop(Handle);
        }

        private void updateNowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // This form only publishes the event; any update work is done by subscribers of
            // TaskEventManager.
            TaskEventManager.PublishEvent(TaskEventManager.TaskEvents.UpdateNowEvent, this, new TaskEventArgs());
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Answering No leaves everything running. Yes re-arms promptForExit and calls
            // TaskManager.Instance.Cancel; the form itself closes only through timer1_Tick once
            // its token reports cancellation.
            if (DialogResult.No == System.Windows.Forms.MessageBox.Show(string.Format(global::TaskManager.Properties.Resources.ExitPrompt, global::TaskManager.Properties.Resources.ApplicationName),
                global::TaskManager.Properties.Resources.ApplicationName, MessageBoxButtons.YesNo, MessageBoxIcon.Warning))
                return;
            promptForExit = true;
            SOLRIFEN.Drivers.TaskManager.TaskManager.Instance.Cancel();
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            // The timer is stopped while the handler runs so ticks cannot re-enter during the
            // modal prompt; it restarts at the end unless the form is closing.
            timer1.Stop();
            if (CancelToken.IsCancellationRequested)
            {
                // Asked on the first tick after cancellation. No clears promptForExit, after which
                // later ticks keep running without asking again until the Exit item sets it back
                // to true.
                if (promptForExit && DialogResult.Yes == System.Windows.Forms.MessageBox.Show(string.Format(global::TaskManager.Properties.Resources.ForceExitPrompt, global::TaskManager.Properties.Resources.ApplicationName), 
                    global::TaskManager.Properties.Resources.ApplicationName, MessageBoxButtons.YesNo, MessageBoxIcon.Warning))
                {
                    timer1.Enabled = false;
                    // Close() is reported as UserClosing, so allowClosing must be set first or
                    // Form1_Closing would only hide the window.
                    allowClosing = true;
                    this.Close();
                    return;
                }
                promptForExit = false;
            }
            timer1.Start();
        }

        private void Form1_SizeChanged(object sender, EventArgs e)
        {
            // Minimized is skipped so a restore never returns to the minimized state.
            if (this.WindowState != FormWindowState.Minimized)
                _previousWindowState = this.WindowState;
        }

        private void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Evaluated each time the menu opens; UpdateAvailable queries the remote version and
            // returns false on any failure, which leaves the item disabled.
            updateNowToolStripMenuItem.Enabled = SOLRIFEN.Drivers.TaskManager.Utils.UpdateAvailable();
        }

        private void MinimizeApp()
        {
            // Controller requests are ignored while the window is hidden in the tray.
            if (isShown)
                this.WindowState = FormWindowState.Minimized;
        }

        private void MaximizeApp()
        {
            // Restores the last non-minimized state rather than maximizing.
            if (isShown)
                this.WindowState = _previousWindowState;
        }
        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components owns appIcon, the context menu and timer1, so disposing it disposes them
            // too.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.appIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.openLocalDocumentsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.updateNowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // appIcon
            // 
            this.appIcon.ContextMenuStrip = this.contextMenuStrip1;
            this.appIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("appIcon.Icon")));
            this.appIcon.Text = "Recibos Link";
            this.appIcon.Visible = true;
            this.appIcon.DoubleClick += new System.EventHandler(this.AppIconOnDoubleClick);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openLocalDocumentsMenuItem,
            this.updateNowToolStripMenuItem,
            this.toolStripSeparator1,
            this.exitToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.ShowImageMargin = false;
            this.contextMenuStrip1.Size = new System.Drawing.Size(43, 76);
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // openLocalDocumentsMenuItem
            // 
            this.openLocalDocumentsMenuItem.Name = "openLocalDocumentsMenuItem";
            this.openLocalDocumentsMenuItem.Size = new System.Drawing.Size(42, 22);
            this.openLocalDocumentsMenuItem.Click += new System.EventHandler(this.OpenLocalDocumentsToolStripMenuItem_Click);
            // 
            // updateNowToolStripMenuItem
            // 
            this.updateNowToolStripMenuItem.Name = "updateNowToolStripMenuItem";
            this.updateNowToolStripMenuItem.Size = new System.Drawing.Size(42, 22);
            this.updateNowToolStripMenuItem.Click += new System.EventHandler(this.updateNowToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.toolStripSeparator1.Size = new System.Drawing.Size(39, 6);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(42, 22);
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // elementHost1
            // 
            this.elementHost1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementHost1.Location = new System.Drawing.Point(0, 0);
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Size = new System.Drawing.Size(581, 400);
            this.elementHost1.TabIndex = 1;
            this.elementHost1.Text = "elementHost1";
            this.elementHost1.Child = null;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(581, 400);
            this.Controls.Add(this.elementHost1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(581, 400);
            this.Name = "Form1";
            this.Opacity = 0D;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_Closing);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.Shown += new System.EventHandler(this.Form1_Shown);
            this.SizeChanged += new System.EventHandler(this.Form1_SizeChanged);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }

}
