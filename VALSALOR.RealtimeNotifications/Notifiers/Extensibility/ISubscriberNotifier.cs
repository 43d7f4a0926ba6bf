/*
 * Extends the connect contract with Subscribe, which pairs a Notification with a callback.
 */
namespace VALSALOR.RealtimeNotifications.Notifiers.Extensibility
{
    public interface ISubscriberNotifier : INotifier
    {
        void Subscribe(Notification notification, OnNotificationDelegate onNotification);
    }
}
