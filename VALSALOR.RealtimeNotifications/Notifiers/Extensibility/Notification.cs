/*
 * Holds a type, title and text, and each constructor sets only the values it is given, so the rest
 * stay null. The setters are protected, so only derived classes can change values after
 * construction.
 */
using System;

namespace VALSALOR.RealtimeNotifications.Notifiers.Extensibility
{
    public class Notification
    {
        public string Type { get; protected set; }
        public string Title { get; protected set; }
        public string Text { get; protected set; }

        public Notification()
        {
        }

        public Notification(string title)
        {
            this.Title = title;
        }

        public Notification(string title, string text)
        {
            this.Title = title;
            this.Text = text;
        }

        /// <summary>
        /// Unlike the shorter overloads, type comes first, before title and text.
        /// </summary>
        public Notification(string type, string title, string text)
        {
            this.Title = title;
            this.Text = text;
            this.Type = type;
        }
    }
}
