/*
 * Contract for connecting a notifier, which reports the outcome through a callback.
 */
namespace VALSALOR.RealtimeNotifications.Notifiers.Extensibility
{
    public interface INotifier
    {
        void Connect(OnConnectDelegate callback);
    }
}
