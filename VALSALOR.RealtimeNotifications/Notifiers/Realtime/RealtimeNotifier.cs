/*
 * Wraps one ORTC client, created on the first Connect and used to publish and subscribe, with a
 * notification's Title as the channel name and its Text as the payload. Subscribe and Publish need
 * Connect to have run first, and while the client is not yet connected they park requests in two
 * buffers. The connected and reconnected events drain both buffers on background tasks, each under
 * the same lock its producer takes, so buffered work is sent once the link is up and then dropped.
 */
namespace VALSALOR.RealtimeNotifications.Notifiers.Realtime
{
    using Ibt.Ortc.Api;
    using Ibt.Ortc.Api.Extensibility;
    using VALSALOR.RealtimeNotifications.Notifiers.Extensibility;
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Threading.Tasks;

    public class RealtimeNotifier : ISubscriberNotifier, IPublisherNotifier, INotifier
    {
        /// <summary>
        /// Null until the first Connect; Subscribe and Publish throw while it is null.
        /// </summary>
        private OrtcClient client;
        /// <summary>
        /// Keyed by channel title, so only one pending handler per channel can be held before
        /// connecting.
        /// </summary>
        private Dictionary<string, OnMessageDelegate> subscriptionsBuffer;
        private List<Notification> notificationBuffer;
        private string pluginsDirectory;
        /// <summary>
        /// Overwritten on every Connect; only the connected event reads it, the reconnected event
        /// does not.
        /// </summary>
        private OnConnectDelegate connectCallback;

        #region Constructor

        /// <summary>
        /// Only read when the client is first created, so changing it after the first Connect has
        /// no effect.
        /// </summary>
        public string PluginsDirectory
        {
            get { return pluginsDirectory; }
            set { pluginsDirectory = value; }
        }

        public RealtimeNotifier()
        {
            PluginsDirectory = "Plugins";

            this.subscriptionsBuffer = new Dictionary<string, OnMessageDelegate>();
            this.notificationBuffer = new List<Notification>();
        }
        #endregion Constructor

        /// <summary>
        /// Backed by an appSetting rather than a field, so each Connect uses whatever value is
        /// current at that moment.
        /// </summary>
        public string ApplicationKey
        {
            get => ConfigurationManager.AppSettings["RealtimeApplicationKey"];
            set => ConfigurationManager.AppSettings["RealtimeApplicationKey"] = value;
        }

        public string AuthenticationToken
        {
            get => ConfigurationManager.AppSettings["RealtimeAuthenticationToken"];
            set => ConfigurationManager.AppSettings["RealtimeAuthenticationToken"] = value;
        }

        public string Url => ConfigurationManager.AppSettings["RealtimeUrl"];

        /// <summary>
        /// Later calls reuse the first client and reconnect with the current settings. Only the latest
        /// call's callback fires; it receives null.
        /// </summary>
        public void Connect(OnConnectDelegate callback)
        {
            if (this.client == null)
            {
                Ortc ortc = new Ortc(this.PluginsDirectory);
                var factory = ortc.LoadOrtcFactory("IbtRealTimeSJ");

                this.client = factory.CreateClient();

                this.client.ConnectionMetadata = "Realtime Notifier";
                this.client.OnException += (sender, error) =>
                {
                    // Throw exception upstream
                    throw error;
                };

                // Both flushes start on separate tasks, so subscriptions and publications are not
                // guaranteed to go out in this order.
                this.client.OnConnected += (sender) =>
                {
                    this.EmptySubscriptionsBuffer();
                    this.EmptyNotificationsBuffer();

                    this.connectCallback?.Invoke(null);
                };

                this.client.OnReconnected += (sender) =>
                {
                    this.EmptySubscriptionsBuffer();
                    this.EmptyNotificationsBuffer();
                };
            }

            this.connectCallback = callback;
            this.client.ClusterUrl = this.Url;
            this.client.Connect(this.ApplicationKey, this.AuthenticationToken);
        }

        public void Subscribe(Notification notification, OnNotificationDelegate onNotification)
        {
            if (this.client == null)
            {
                throw new RealtimeNotifierConnectionException("Realtime client is null");
            }

            lock (subscriptionsBuffer)
            {
                // When not connected, the handler is stored under notification.Title; a second
                // Subscribe for the same title before connecting throws ArgumentException from
                // Dictionary.Add.
                if (!this.client.IsConnected)
                {
                    // Empty buffer when connection is established
                    this.subscriptionsBuffer.Add(notification.Title, 
                        (sender, channel, message) =>
                        {
                            // Received messages are wrapped with the channel as Title and the
                            // payload as Text.
                            onNotification(new RealtimeNotification(channel, message));
                        });
                }
                else
                {
                    this.client.Subscribe(notification.Title, true,
                        (sender, channel, message) =>
                        {
                            onNotification(new RealtimeNotification(channel, message));
                        });
                }
            }
        }

        public void Publish(Notification notification)
        {
            if (this.client == null)
            {
                throw new RealtimeNotifierConnectionException("Realtime client is null");
            }

            lock (notificationBuffer)
            {
                // The buffered object is sent later with whatever Title and Text it holds at flush
                // time.
                if (!this.client.IsConnected)
                {
                    // Empty buffer when connection is established
                    this.notificationBuffer.Add(notification);
                }
                else
                {
                    this.client.Send(notification.Title, notification.Text);
                }
            }
        }

        private void EmptySubscriptionsBuffer()
        {
            // Runs off the event thread; the lock makes a concurrent Subscribe wait until the
            // buffer has been replayed and cleared.
            Task task = new Task(() =>
            {
                lock (subscriptionsBuffer)
                {
                    foreach (var buffer in subscriptionsBuffer)
                    {
                        this.client.Subscribe(buffer.Key, true, buffer.Value);
                    }

                    // Clearing inside the lock, after the loop, keeps entries from being replayed
                    // on the next reconnect.
                    subscriptionsBuffer.Clear();                    
                }
            });

            task.Start();
        }

        private void EmptyNotificationsBuffer()
        {
            Task task = new Task(() =>
            {
                lock (notificationBuffer)
                {
                    foreach (var notification in notificationBuffer)
                    {
                        this.client.Send(notification.Title, notification.Text);
                    }

                    // Same reasoning as the subscription flush: once the loop completes, nothing
                    // here is resent on a later reconnect.
                    notificationBuffer.Clear();
                }
            });

            task.Start();
        }
    }
}
