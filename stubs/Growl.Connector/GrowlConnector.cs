// Stand-in for Growl.Connector, the library that talks to the Growl desktop program, which is not
// rebuilt here. The connector writes each notification to standard output in place of Growl's
// display, and, as Growl does, refuses one whose application or type it has not registered.
using System;
using System.Collections.Generic;

namespace Growl.Connector
{
    public class Application
    {
        public Application(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class NotificationType
    {
        public NotificationType(string name, string displayName)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class Notification
    {
        public Notification(string applicationName, string notificationName, string id, string title, string text)
        {
            ApplicationName = applicationName;
            NotificationName = notificationName;
            Title = title;
            Text = text;
        }

        public string ApplicationName { get; private set; }
        public string NotificationName { get; private set; }
        public string Title { get; private set; }
        public string Text { get; private set; }
    }

    public class GrowlConnector
    {
        readonly string destination;
        string applicationName;
        readonly HashSet<string> notificationTypes = new HashSet<string>();

        public GrowlConnector() : this(null)
        {
        }

        public GrowlConnector(string password)
        {
            // This stub ignores the password and only records a destination name, whereas
            // Growl.Connector uses the password to authenticate what it sends to Growl.
            destination = "local";
        }

        public GrowlConnector(string password, string hostname, int port)
        {
            destination = hostname + ":" + port;
        }

        public void Register(Application application, NotificationType[] notificationTypes)
        {
            applicationName = application.Name;
            foreach (var notificationType in notificationTypes)
            {
                this.notificationTypes.Add(notificationType.Name);
            }
        }

        /// <summary>
        /// Unlike Growl.Connector, which sends the notification to Growl, this stub only writes a
        /// line to standard output.
        /// </summary>
        public void Notify(Notification notification)
        {
            if (notification.ApplicationName != applicationName || !notificationTypes.Contains(notification.NotificationName))
            {
                Console.WriteLine("Growl ({0}): refused type {1} of {2}: not registered", destination,
                                  notification.NotificationName, notification.ApplicationName);
                return;
            }
            Console.WriteLine("Growl ({0}): {1} [{2}] {3}: {4}", destination, notification.ApplicationName,
                              notification.NotificationName, notification.Title, notification.Text);
        }
    }
}
