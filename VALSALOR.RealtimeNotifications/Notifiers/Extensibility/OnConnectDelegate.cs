/*
 * Callback passed to Connect, whose Exception parameter carries the connection error.
 */
using System;

namespace VALSALOR.RealtimeNotifications.Notifiers.Extensibility
{
    public delegate void OnConnectDelegate(Exception error);
}
