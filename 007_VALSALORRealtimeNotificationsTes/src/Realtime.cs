using System;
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

            notifier.Connect(null);
            var messageTest = "MessageTest";
            // Subscribe before Publish, so the handler is already registered when the message on
            // the same "ConnectTest" channel comes back.
            notifier.Subscribe((Notification)new RealtimeNotification("ConnectTest", String.Empty),
                               delegate(Notification notification)
                                   {
                                       // This assertion runs inside the callback, so it compares
                                       // the text delivered back through the channel with the text
                                       // that was published.
                                       Assert.AreEqual(messageTest, notification.Text);
                                   });
            notifier.Publish(new RealtimeNotification("ConnectTest", messageTest));
        }
    }
}
