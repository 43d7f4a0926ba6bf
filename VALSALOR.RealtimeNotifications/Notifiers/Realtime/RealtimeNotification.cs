/*
 * Notification subtype whose constructors set Type to one fixed marker and optionally fill Title
 * and Text; RealtimeNotifier wraps each received message in one.
 */
namespace VALSALOR.RealtimeNotifications.Notifiers.Realtime
{
    using VALSALOR.RealtimeNotifications.Notifiers.Extensibility;
    using System;

    public class RealtimeNotification : Notification
    {
        /// <summary>
        /// Assigned by every constructor overload.
        /// </summary>
        private const string NotificationType = "Realtime";

        public RealtimeNotification()
        {
            Type = NotificationType;
        }

        public RealtimeNotification(string title)
        {
            Title = title;
            Type = NotificationType;
        }

        public RealtimeNotification(string title, string text)
        {
            Title = title;
            Text = text;
            Type = NotificationType;
        }
    }
}
