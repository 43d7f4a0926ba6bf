/*
 * Tests RealtimeNotifier over a live connection. One test connects, subscribes to a channel,
 * publishes to it and checks that the same text comes back within five seconds. The other test
 * checks how calls are held: Subscribe and Publish throw before any Connect attempt, are held
 * after a Connect that fails, and are sent once a later Connect succeeds. A second connected
 * notifier watches for those sends.
 */
using System;
using System.Threading;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using VALSALOR.RealtimeNotifications.Notifiers;
using VALSALOR.RealtimeNotifications.Notifiers.Extensibility;
using VALSALOR.RealtimeNotifications.Notifiers.Realtime;

namespace VALSALOR.RealtimeNotifications.Test.Notifiers {
    [TestClass]
    public class Realtime {
        [TestMethod]
        public void ConnectTest() {
            var notifier = NotifierFactory.CreateNotifier<RealtimeNotifier>();
            notifier.ApplicationKey = "YOUR_APPLICATION_KEY";
            notifier.AuthenticationToken = "ConnectTest";

            notifier.PluginsDirectory = @"D:\Personal\Dev\CodePlex\RealtimeNotifications\VALSALOR.RealtimeNotifications\VALSALOR.RealtimeNotifications.Test.Notifiers\Providers\Plugins";

            // Connect comes before Subscribe and Publish here, because the second test shows both
            // calls throw on a notifier that has not yet tried to connect.
            notifier.Connect(null);
            var messageTest = "MessageTest";
            string receivedText = null;
            var received = new ManualResetEventSlim();
            notifier.Subscribe(new RealtimeNotification("ConnectTest", String.Empty),
                               delegate(Notification notification)
                                   {
                                       // The callback may run on another thread, so it only keeps
                                       // the text; the test thread waits for it and compares.
                                       receivedText = notification.Text;
                                       received.Set();
                                   });
            notifier.Publish(new RealtimeNotification("ConnectTest", messageTest));
            // Wait returns false after 5000 ms without a Set, so a lost message fails the test
            // instead of hanging it.
            Assert.IsTrue(received.Wait(5000));
            Assert.AreEqual(messageTest, receivedText);
        }

        [TestMethod]
        public void BufferUntilConnectedTest() {
            var notifier = NotifierFactory.CreateNotifier<RealtimeNotifier>();
            var subscription = new RealtimeNotification("BufferedSubscription", String.Empty);
            var publication = new RealtimeNotification("BufferedPublish", "Published");
            // Before any Connect call, neither call is held for later; both throw.
            Assert.ThrowsExactly<RealtimeNotifierConnectionException>(() => notifier.Subscribe(subscription, n => { }));
            Assert.ThrowsExactly<RealtimeNotifierConnectionException>(() => notifier.Publish(publication));

            var published = new ManualResetEventSlim();
            var subscribed = new ManualResetEventSlim();
            var received = new ManualResetEventSlim();
            var listener = NotifierFactory.CreateNotifier<RealtimeNotifier>();
            listener.ApplicationKey = "YOUR_APPLICATION_KEY";
            listener.AuthenticationToken = "BufferUntilConnectedTest";
            listener.Connect(null);
            listener.Subscribe(publication, n => published.Set());
            // Only messages on this channel whose text contains the subscription title set the
            // event, so it marks the replayed Subscribe from the other notifier.
            listener.Subscribe(new RealtimeNotification("ortcClientSubscribed", String.Empty), n => {
                if (n.Text.Contains(subscription.Title)) subscribed.Set();
            });

            notifier.ApplicationKey = null;
            // The failed Connect still changes behaviour: the same Subscribe and Publish that
            // threw above are accepted next, and nothing is sent yet.
            Assert.ThrowsExactly<ArgumentException>(() => notifier.Connect(null));
            notifier.Subscribe(subscription, n => received.Set());
            notifier.Publish(publication);
            Assert.IsFalse(published.IsSet);

            notifier.ApplicationKey = "YOUR_APPLICATION_KEY";
            notifier.Connect(null);
            // The successful Connect must send both held calls, so the listener sees the
            // publication and the subscription.
            Assert.IsTrue(published.Wait(5000));
            Assert.IsTrue(subscribed.Wait(5000));
            // Publishing to the replayed channel checks that the held callback now receives
            // messages.
            listener.Publish(new RealtimeNotification(subscription.Title, "After replay"));
            Assert.IsTrue(received.Wait(5000));
        }
    }
}
