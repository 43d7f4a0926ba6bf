/*
 * Extends the connect contract with sending a Notification through Publish.
 */
namespace VALSALOR.RealtimeNotifications.Notifiers.Extensibility
{
    public interface IPublisherNotifier : INotifier
    {
        void Publish(Notification notification);
    }
}
