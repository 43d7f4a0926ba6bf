using VALSALOR.RealtimeNotifications.Notifiers.Extensibility;

namespace VALSALOR.RealtimeNotifications.Notifiers.Feeds
{
    /// <summary>
    /// Notification whose Type is always "Feed". FeedsNotifier passes the feed name as title.
    /// </summary>
    public class FeedNotification : Notification
    {
        private const string NotificationType = "Feed";

        public FeedItem Item { get; private set; }

        public FeedNotification(string title)
        {
            Title = title;
            Type = NotificationType;
        }

        public FeedNotification(string title, FeedItem item) : this(title)
        {
            Item = item;
            Text = item.Title;
        }
    }
}
