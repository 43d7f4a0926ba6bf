using System;
using System.Linq;
using System.ServiceModel.Syndication;
using System.Threading.Tasks;
using System.Xml;
using VALSALOR.RealtimeNotifications.Notifiers.Extensibility;

namespace VALSALOR.RealtimeNotifications.Notifiers.Feeds
{
    /// <summary>
    /// Reads RSS 2.0 and Atom feeds and hands each new item over as a <see cref="FeedNotification"/>.
    /// </summary>
    public class FeedsNotifier : ISubscriberNotifier
    {
        /// <summary>
        /// Seconds between two reads of a feed
        /// </summary>
        public int FeedPollingTime { get; set; }

        public void Connect(OnConnectDelegate callback)
        {
            if (callback != null)
            {
                callback.Invoke(null);
            }
        }

        /// <summary>
        /// The notification's Title is the feed name and its Text the feed URL or file path. The feed
        /// is read now and then every FeedPollingTime seconds; each read hands over the items
        /// published after the newest one already handed over, oldest first.
        /// </summary>
        public void Subscribe(Notification feed, OnNotificationDelegate onNotification)
        {
            Task.Run(async () =>
            {
                DateTimeOffset? newest = null;
                while (true)
                {
                    SyndicationItem[] items = null;
                    try
                    {
                        using (var reader = XmlReader.Create(feed.Text))
                        {
                            items = SyndicationFeed.Load(reader).Items.Where(item => newest == null || PublishDate(item) > newest)
                                                                      .OrderBy(PublishDate).ToArray();
                        }
                    }
                    catch (Exception)
                    {
                        // A feed that can't be read now is skipped until the next poll.
                    }

                    foreach (var item in items ?? new SyndicationItem[0])
                    {
                        newest = PublishDate(item);
                        onNotification(new FeedNotification(feed.Title, new FeedItem
                        {
                            Title = item.Title?.Text,
                            Description = item.Summary?.Text ?? string.Empty,
                            Link = item.Links.FirstOrDefault()?.Uri.ToString(),
                            PublishDate = newest.Value.UtcDateTime
                        }));
                    }

                    await Task.Delay(FeedPollingTime * 1000);
                }
            });
        }

        static DateTimeOffset PublishDate(SyndicationItem item)
        {
            // Atom entries often carry only their update time.
            return item.PublishDate != default(DateTimeOffset) ? item.PublishDate : item.LastUpdatedTime;
        }
    }
}
