/*
 * Exception thrown by RealtimeNotifier's Subscribe and Publish when Connect has not yet created
 * the client; it sits in the global namespace with the usual four constructors.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class RealtimeNotifierConnectionException : Exception
{
    public RealtimeNotifierConnectionException()
    {
    }

    public RealtimeNotifierConnectionException(string message) : base(message)
    {
    }

    public RealtimeNotifierConnectionException(string message, Exception inner) : base(message, inner)
    {
    }

    protected RealtimeNotifierConnectionException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }
}
