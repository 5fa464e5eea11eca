using System;

namespace SOLRIFEN.Drivers.TaskManager
{
    public class TaskEventArgs : EventArgs
    {
        public object Data { get; set; }
    }

    /// <summary>
    /// The program's events: Form1 publishes UpdateNowEvent, which TaskManager handles, and
    /// listens to ShowNotification, which TaskManager raises when an update is found.
    /// </summary>
    public static class TaskEventManager
    {
        public enum TaskEvents
        {
            UpdateNowEvent,
            ShowNotificationEvent
        }

        public static event EventHandler<TaskEventArgs> UpdateNowEvent;

        public static event EventHandler<TaskEventArgs> ShowNotification;

        public static void PublishEvent(TaskEvents taskEvent, object sender, TaskEventArgs args)
        {
            var handler = taskEvent == TaskEvents.UpdateNowEvent ? UpdateNowEvent : ShowNotification;
            handler?.Invoke(sender, args);
        }
    }
}
