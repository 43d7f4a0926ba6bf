/*
 * Tests FeedsNotifier on a temporary RSS file. It subscribes both a missing path and the real
 * file, then expects the file's items oldest first. After that it rewrites the file with one newer
 * item and expects only that item to be handed over.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using VALSALOR.RealtimeNotifications.Notifiers;
using VALSALOR.RealtimeNotifications.Notifiers.Extensibility;
using VALSALOR.RealtimeNotifications.Notifiers.Feeds;

namespace VALSALOR.RealtimeNotifications.Test.Notifiers {
    [TestClass]
    public class Feeds {
        static string Feed(string items) {
            return "<rss version=\"2.0\"><channel><title>Test</title>" + items + "</channel></rss>";
        }

        static string Item(int day, string description) {
            // The day goes into the title, link and pubDate. Adding "0" in front gives a valid
            // two-digit day only for days 1 to 9.
            return "<item><title>Item " + day + "</title>" + description + "<link>http://example.com/" + day +
                   "</link><pubDate>0" + day + " Dec 2026 10:00:00 GMT</pubDate></item>";
        }

        [TestMethod]
        public void SubscribeTest() {
            var path = Path.GetTempFileName();
            // Item 2 comes first in the file but is expected second, which checks ordering by
            // publish date. Its missing description checks that the value becomes an empty string.
            var items = Item(2, "") + Item(1, "<description>First</description>");
            File.WriteAllText(path, Feed(items));
            var notifications = new BlockingCollection<FeedNotification>();
            var notifier = NotifierFactory.CreateNotifier<FeedsNotifier>();
            // Polling once a second lets the rewritten file be picked up well within the 10-second
            // waits.
            notifier.FeedPollingTime = 1;
            notifier.Connect(null);
            // Reading this path fails on every poll, so no notification titled "Missing" should
            // ever arrive.
            notifier.Subscribe(new Notification("Missing", path + ".missing"), n => notifications.Add((FeedNotification)n));
            notifier.Subscribe(new Notification("Test", path), n => notifications.Add((FeedNotification)n));

            FeedNotification notification;
            Assert.IsTrue(notifications.TryTake(out notification, 10000));
            Assert.AreEqual("Test", notification.Title);
            Assert.AreEqual("Feed", notification.Type);
            Assert.AreEqual("Item 1", notification.Text);
            Assert.AreEqual("First", notification.Item.Description);
            Assert.AreEqual("http://example.com/1", notification.Item.Link);
            Assert.AreEqual(new DateTime(2026, 12, 1, 10, 0, 0, DateTimeKind.Utc), notification.Item.PublishDate);
            Assert.IsTrue(notifications.TryTake(out notification, 10000));
            Assert.AreEqual("Item 2", notification.Item.Title);
            Assert.AreEqual("", notification.Item.Description);

            File.WriteAllText(path, Feed(Item(3, "") + items));
            Assert.IsTrue(notifications.TryTake(out notification, 10000));
            Assert.AreEqual("Item 3", notification.Item.Title);
            // The 1.5-second wait spans at least one more poll. Only items newer than the newest
            // one already handed over are sent, so items 1 to 3 are not repeated.
            Assert.IsFalse(notifications.TryTake(out notification, 1500));
            File.Delete(path);
        }
    }
}
