using System;
using System.Windows.Forms;

namespace RecibosLink.HelperClasses
{
    /// <summary>A tray balloon: its texts, icon, how long it shows, and who hears how it ended.</summary>
    public class NotificationModel
    {
        public enum NotificationResult
        {
            NotificationClosed,
            NotificationClicked
        }

        public string BodyMessage { get; set; }
        public string Title { get; set; }
        public ToolTipIcon Icon { get; set; }
        public TimeSpan ShowTimeSpan { get; set; }
        public Action<NotificationResult> ResultCallback { get; set; }
    }
}
