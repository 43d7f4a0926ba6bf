using System;

namespace VALSALOR.RealtimeNotifications.Notifiers.Feeds
{
    /// <summary>
    /// One item of a feed, as FeedsNotifier reads it. Description is empty where the item has none.
    /// </summary>
    public class FeedItem
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string Link { get; set; }
        public DateTime PublishDate { get; set; }
    }
}
