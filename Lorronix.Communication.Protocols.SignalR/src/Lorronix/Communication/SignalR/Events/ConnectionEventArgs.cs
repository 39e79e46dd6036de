/*
 * Event data for the hub client's connection events: the transport once connected, the exception,
 * if any, on disconnect or while reconnecting, and the transport and new connection id once
 * reconnected.
 */
namespace Lorronix.Communication.SignalR.Events;

public class ConnectedEventArgs(string? transport) : EventArgs
{
    public string? Transport { get; } = transport;
}

public class DisconnectedEventArgs(Exception? exception) : EventArgs
{
    public Exception? Exception { get; } = exception;
}

public class ConnectionReestablishingEventArgs(Exception? exception) : EventArgs
{
    public Exception? Exception { get; } = exception;
}

public class ConnectionReestablishedEventArgs(string? transport, string? connectionId) : EventArgs
{
    public string? Transport { get; } = transport;

    public string? ConnectionId { get; } = connectionId;
}
