// Stand-in for the Realtime (ORTC) client and its cloud broker: an in-process broker shared by every
// client of one process. Send writes each message to standard output and hands it to every handler
// subscribed to its channel before it returns.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace Ibt.Ortc.Api.Extensibility
{
    public delegate void OnMessageDelegate(object sender, string channel, string message);

    public class OrtcClient
    {
        static readonly Dictionary<string, List<OnMessageDelegate>> channels = new Dictionary<string, List<OnMessageDelegate>>();

        public string ConnectionMetadata { get; set; }
        public string ClusterUrl { get; set; }
        public bool IsConnected { get; private set; }

        public event Action<object> OnConnected;
        public event Action<object, Exception> OnException;

        // Nothing here drops the link, so this is never raised.
        public event Action<object> OnReconnected { add { } remove { } }

        public void Connect(string applicationKey, string authenticationToken)
        {
            if (string.IsNullOrEmpty(applicationKey) || string.IsNullOrEmpty(authenticationToken))
            {
                OnException?.Invoke(this, new ArgumentException("Application key and authentication token are required"));
                return;
            }
            IsConnected = true;
            OnConnected?.Invoke(this);
        }

        public void Subscribe(string channel, bool subscribeOnReconnected, OnMessageDelegate onMessage)
        {
            lock (channels)
            {
                if (!channels.TryGetValue(channel, out var handlers))
                {
                    channels[channel] = handlers = new List<OnMessageDelegate>();
                }
                handlers.Add((sender, ch, message) => onMessage(this, ch, message));
            }
            Deliver("ortcClientSubscribed", JsonSerializer.Serialize(new { cm = ConnectionMetadata, ch = channel }));
        }

        public void Send(string channel, string message)
        {
            Console.WriteLine("Realtime [{0}]: {1}", channel, message);
            Deliver(channel, message);
        }

        void Deliver(string channel, string message)
        {
            OnMessageDelegate[] handlers;
            lock (channels)
            {
                handlers = channels.TryGetValue(channel, out var list) ? list.ToArray() : new OnMessageDelegate[0];
            }
            foreach (var handler in handlers)
            {
                handler(this, channel, message);
            }
        }
    }
}
