/*
 * Tests GrowlNotifier against the Growl connector, whose notifications appear as lines on standard
 * output. The first test captures those lines and compares their exact text and order. The second
 * test checks that the notifier refuses calls made in the wrong order.
 */
using System;
using System.IO;
using System.Threading;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using VALSALOR.RealtimeNotifications.Notifiers;
using VALSALOR.RealtimeNotifications.Notifiers.Feeds;
using VALSALOR.RealtimeNotifications.Notifiers.Growl;
using VALSALOR.RealtimeNotifications.Notifiers.Realtime;

namespace VALSALOR.RealtimeNotifications.Test.Notifiers {
    [TestClass]
    public class Growl {
        [TestMethod]
        public void PublishTest() {
            var output = new StringWriter();
            var standardOutput = System.Console.Out;
            // Console output is redirected to capture what the connector writes, and it is
            // restored in the finally block so that later tests write to the real console.
            System.Console.SetOut(output);
            try {
                var notifier = NotifierFactory.CreateNotifier<GrowlNotifier>();
                notifier.ApplicationName = "PublishTest";
                // "Channel Subscribed" is published even though only "Client Connected" was added.
                // The expected "[Realtime]" line shows that notifications are registered and sent
                // by their Type, not by their title.
                notifier.Notifications.Add(new RealtimeNotification("Client Connected"));
                notifier.Notifications.Add(new FeedNotification("New Feed"));
                notifier.Connect(null);
                notifier.Publish(new RealtimeNotification("Channel Subscribed", "first"));
                notifier.Publish(new FeedNotification("New Feed", new FeedItem { Title = "second" }));

                // Waits up to 10 seconds for the second line before comparing the full output.
                Assert.IsTrue(SpinWait.SpinUntil(() => output.ToString().Contains("second"), 10000));
                Assert.AreEqual("Growl (local): PublishTest [Realtime] Channel Subscribed: first" + Environment.NewLine +
                                "Growl (local): PublishTest [Feed] New Feed: second" + Environment.NewLine, output.ToString());
            }
            finally {
                System.Console.SetOut(standardOutput);
            }
        }

        [TestMethod]
        public void ChecksTest() {
            var notifier = NotifierFactory.CreateNotifier<GrowlNotifier>();
            // Connecting before ApplicationName is set must fail.
            Assert.ThrowsExactly<ArgumentNullException>(() => notifier.Connect(null));

            notifier.ApplicationName = "ChecksTest";
            // Publishing before Connect must fail.
            Assert.ThrowsExactly<InvalidOperationException>(() => notifier.Publish(new RealtimeNotification("Channel Subscribed", "text")));

            notifier.Connect(null);
            // A second Connect must fail.
            Assert.ThrowsExactly<InvalidOperationException>(() => notifier.Connect(null));
        }
    }
}
