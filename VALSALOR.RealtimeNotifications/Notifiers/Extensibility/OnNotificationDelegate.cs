/*
 * Callback passed to Subscribe, which receives a Notification as its argument.
 */
namespace VALSALOR.RealtimeNotifications.Notifiers.Extensibility
{
    public delegate void OnNotificationDelegate(Notification notification);
}
