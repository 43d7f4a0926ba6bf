/*
 * Relays notifications between three notifiers made by NotifierFactory. Feed items polled by a
 * FeedsNotifier are shown through a GrowlNotifier and sent again as hand-built xRTML JSON on the
 * realtime "feeds" channel. Realtime "ortcClientSubscribed" messages are read as JSON and shown
 * through the same GrowlNotifier. The two lambdas capture both notifiers, so both must exist
 * before either callback runs.
 */
using System;
using System.IO;
using System.Text;
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization;
using VALSALOR.RealtimeNotifications.Notifiers;
using VALSALOR.RealtimeNotifications.Notifiers.Realtime;
using VALSALOR.RealtimeNotifications.Notifiers.Growl;
using VALSALOR.RealtimeNotifications.Notifiers.Feeds;
using VALSALOR.RealtimeNotifications.Notifiers.Extensibility;

namespace VALSALOR.RealtimeNotifications.Test.Console
{
    internal class Program
    {
        #region Members

        /// <summary>
        /// Shape of an "ortcClientSubscribed" payload; the short JSON keys "cm" and "ch" map to the
        /// two properties.
        /// </summary>
        [DataContract]
        private class SubscribedAnnouncement
        {
            [DataMember(Name = "cm")]
            public string ConnectionMetadata { get; set; }

            [DataMember(Name = "ch")]
            public string Channel { get; set; }
        }

        private class FeedTriggerMessage
        {
            public string Title { get; private set; }
            public string Description { get; private set; }
            public string Link { get; private set; }
            public DateTime Published { get; private set; }

            /// <summary>
            /// Descriptions longer than 100 characters become their first 97 characters plus "...",
            /// so they stay at 100: a 150-character description yields 100.
            /// </summary>
            public FeedTriggerMessage(string title, string description, string link, DateTime published)
            {
                this.Title = title;
                this.Description = (description.Length > 100) ? (description.Substring(0, 97) + "...") : description;
                this.Link = link;
                this.Published = published;
            }

            /// <summary>
            /// Builds the JSON by string concatenation, escaping each value with EscapeJson;
            /// Published is written with DateTime.ToString(), so it follows the current culture's
            /// format.
            /// </summary>
            public override string ToString()
            {
                return "{\"xrtml\":{\"t\":\"newfeed\",\"a\":\"insert\",\"d\":{\"content\":{\"title\":\"" + EscapeJson(this.Title) + "\",\"description\":\"" + EscapeJson(this.Description) + "\",\"link\":\"" + EscapeJson(this.Link) + "\",\"published\":\"" + EscapeJson(this.Published.ToString()) + "\"}}}}";
            }

            private static string EscapeJson(string value)
            {
                if (value == null)
                {
                    return String.Empty;
                }

                StringBuilder builder = new StringBuilder(value.Length);
                foreach (char c in value)
                {
                    switch (c)
                    {
                        case '"': builder.Append("\\\""); break;
                        case '\\': builder.Append("\\\\"); break;
                        case '\n': builder.Append("\\n"); break;
                        case '\r': builder.Append("\\r"); break;
                        case '\t': builder.Append("\\t"); break;
                        default:
                            if (c < ' ' || c == '<' || c == '>' || c == '&' || c == '\u2028' || c == '\u2029')
                            {
                                builder.Append("\\u").Append(((int)c).ToString("x4"));
                            }
                            else
                            {
                                builder.Append(c);
                            }
                            break;
                    }
                }
                return builder.ToString();
            }
        }

        #endregion

        #region Methods

        private static void Main(string[] args)
        {
            RealtimeNotifier realtimeNotifier = NotifierFactory.CreateNotifier<RealtimeNotifier>();
            GrowlNotifier growlNotifier = CreateGrowlNotifier();

            // Connects with no callback, so nothing here waits for the connection to finish.
            growlNotifier.Connect(null);

            // The subscription is made inside the connect callback, so it starts only after the
            // connect attempt reports back. The error argument is not checked.
            realtimeNotifier.Connect(delegate(Exception error)
            {
                realtimeNotifier.Subscribe(new Notification("ortcClientSubscribed"), delegate(Notification notification)
                {
                    // Reads the notification text as UTF-8 JSON into SubscribedAnnouncement, then
                    // shows channel and metadata as "channel - metadata".
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(SubscribedAnnouncement));
                    MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(notification.Text));
                    SubscribedAnnouncement announcement = (SubscribedAnnouncement)serializer.ReadObject(stream);

                    growlNotifier.Publish(new RealtimeNotification("Channel Subscribed", String.Format("{0} - {1}", announcement.Channel, announcement.ConnectionMetadata)));

                });
            });

            CreateFeedsNotifier(delegate(Notification notification)
            {
                // Only FeedNotification instances carry an Item; any other notification type makes
                // feedNotification null and the next line throws.
                FeedNotification feedNotification = notification as FeedNotification;

                growlNotifier.Publish(new FeedNotification("New Feed", feedNotification.Item));

                // Copies the feed item into a FeedTriggerMessage so its ToString yields the
                // escaped JSON published on "feeds".
                FeedTriggerMessage message = new FeedTriggerMessage(feedNotification.Item.Title, feedNotification.Item.Description, feedNotification.Item.Link, feedNotification.Item.PublishDate);

                realtimeNotifier.Publish(new RealtimeNotification("feeds", message.ToString()));
            });

            // Blocks on console input so the process keeps running while callbacks arrive.
            System.Console.Read();
        }

        private static GrowlNotifier CreateGrowlNotifier()
        {
            GrowlNotifier notifier = NotifierFactory.CreateNotifier<GrowlNotifier>();

            // The "Client Connected" and "New Feed" entries are added to the notifier's
            // Notifications collection before it is returned.
            notifier.ApplicationName = "Codeplex";

            notifier.Notifications.Add(new RealtimeNotification("Client Connected"));
            notifier.Notifications.Add(new FeedNotification("New Feed"));

            return notifier;
        }

        private static FeedsNotifier CreateFeedsNotifier(OnNotificationDelegate onFeedNotification)
        {
            FeedsNotifier feedsNotifier = NotifierFactory.CreateNotifier<FeedsNotifier>();

            // Polling time and connection are set before any Subscribe. Both feeds deliver to the
            // same callback.
            feedsNotifier.FeedPollingTime = 10;
            feedsNotifier.Connect(null);
            feedsNotifier.Subscribe(new Notification("ReleaseLog", "http://feeds.feedburner.com/releaselog"), onFeedNotification);
            feedsNotifier.Subscribe(new Notification("HowToGeek", "http://feeds.howtogeek.com/HowToGeek"), onFeedNotification);

            return feedsNotifier;
        }

        #endregion
    }
}
