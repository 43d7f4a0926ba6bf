/*
 * Sends notifications to a Growl endpoint, spacing the sends at least two seconds apart. Connect
 * creates the connector and registers the application, with one notification type for each entry
 * in Notifications, and it must run before Publish. Publish adds each notification to a shared
 * buffer. If no drain is running, Publish starts a background task that sends buffered items one
 * by one and sleeps after each send. The dequeueing flag, read and written under a lock on the
 * buffer, keeps at most one drain loop running at a time.
 */
using System;
using System.Collections.Generic;
using VALSALOR.RealtimeNotifications.Notifiers.Extensibility;

using GrowlNotificationType = Growl.Connector.NotificationType;
using GrowlConnector = Growl.Connector.GrowlConnector;
using GrowlNotification = Growl.Connector.Notification;
using GrowlApplication = Growl.Connector.Application;

namespace VALSALOR.RealtimeNotifications.Notifiers.Growl
{
    public class GrowlNotifier : IPublisherNotifier
    {
        /// <summary>
        /// Multiplied by 1000 for Thread.Sleep, so the value 2 gives a 2000 ms pause after every
        /// send.
        /// </summary>
        int publishThrottlingTime = 2; // seconds
        Queue<Notification> notificationBuffer;
        /// <summary>
        /// True while a drain task is running; it is read and written only under the lock on
        /// notificationBuffer.
        /// </summary>
        bool dequeueing;
        DateTime lastPublish;

        GrowlConnector connector;
        GrowlApplication application;
        bool isConnected;
        List<Notification> notifications;

        /// <summary>
        /// Gets the name of the application to notify
        /// </summary>
        public string ApplicationName { get; set; }

        /// <summary>
        /// Created on first access. Its entries set the notification types that Connect registers,
        /// so the list must be filled before Connect is called.
        /// </summary>
        public List<Notification> Notifications
        {
            get
            {
                if (notifications == null)
                {
                    notifications = new List<Notification>();
                }
                return notifications;
            }
        }

        public string Password { get; set; }

        public string Host { get; set; }

        public int Port { get; set; }

        public void Connect(OnConnectDelegate callback)
        {
            if (string.IsNullOrEmpty(ApplicationName))
            {
                throw new ArgumentNullException("ApplicationName");
            }
            if (isConnected)
            {
                throw new InvalidOperationException("Notifier already connected");
            }

            // The buffer is created only here. The isConnected check in Publish keeps Publish from
            // locking a buffer that does not yet exist.
            notificationBuffer = new Queue<Notification>();
            lastPublish = DateTime.MinValue;
            dequeueing = false;

            InitializeConnector();

            isConnected = true;

            if (callback != null)
            {
                // Runs synchronously on the calling thread, with null, after registration has
                // finished.
                callback.Invoke(null);
            }
        }

        public void Publish(Notification notification)
        {
            if (!isConnected)
            {
                throw new InvalidOperationException("Notifier not connected");
            }

            bool startDequeueing;
            lock (notificationBuffer)
            {
                notificationBuffer.Enqueue(notification);
                // Only the caller that changes the flag from false to true starts a task. For
                // example, three quick Publish calls enqueue three items but start a single loop.
                startDequeueing = !dequeueing;
                dequeueing = true;
            }

            if (startDequeueing)
            {
                Action dequeueFromBuffer = delegate()
                {
                    while(true)
                    {
                        Notification bufferedNotification;
                        lock (notificationBuffer)
                        {
                            // The flag is cleared under the lock, so a Publish either joins this
                            // loop or starts a new one.
                            if (notificationBuffer.Count == 0)
                            {
                                dequeueing = false;
                                break;
                            }
                            bufferedNotification = notificationBuffer.Dequeue();
                        }
                        var growlNotification = new GrowlNotification(application.Name, bufferedNotification.Type, Guid.NewGuid().ToString(),
                                                                      bufferedNotification.Title, bufferedNotification.Text);
                        connector.Notify(growlNotification);

                        // The sleep also follows the last send, so the loop only clears the flag
                        // two seconds after its final send. A Publish during that pause joins the
                        // existing loop.
                        System.Threading.Thread.Sleep(publishThrottlingTime*1000);
                    }
                };
                var task = new System.Threading.Tasks.Task(dequeueFromBuffer);
                task.Start();
            }
        }

        void InitializeConnector()
        {
            // No password and no host uses the default constructor. A password without a host uses
            // the password-only overload. Any host uses Password, Host and Port, even when
            // Password is empty.
            if (string.IsNullOrEmpty(Password) && string.IsNullOrEmpty(Host))
            {
                connector = new GrowlConnector();
            }
            else if (string.IsNullOrEmpty(Host))
            {
                connector = new GrowlConnector(Password);
            }
            else
            {
                connector = new GrowlConnector(Password, Host, Port);
            }

            application = new GrowlApplication(ApplicationName);

            // Sized from Notifications, with i tracking the array slot because foreach gives no
            // index. Each type is built from the entry's Type and Title.
            var notificationTypes = new GrowlNotificationType[Notifications.Count];
            var i = 0;
            foreach (var notification in Notifications)
            {
                notificationTypes[i] = new GrowlNotificationType(notification.Type, notification.Title);
                i++;
            }
            connector.Register(application, notificationTypes);
        }
    }
}
