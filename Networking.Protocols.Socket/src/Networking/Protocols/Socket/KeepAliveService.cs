/*
 * Drives the keep-alive exchange for one TcpConnection with two timers. A periodic timer sends a
 * keep-alive query every KeepAliveInterval seconds. A one-shot dead timer closes the connection
 * through OnDeadConnection once DeadTime seconds pass without a reset. TcpConnection resets the
 * dead timer when a keep-alive reply arrives, and answers the peer's queries with
 * SendKeepAlive(false).
 */
using Microsoft.Extensions.Logging;
using Networking.Protocols.Socket.Messages;
using Networking.Protocols.Socket.Protocol;
using Networking.Serialization;

namespace Networking.Protocols.Socket;

public class KeepAliveService(
    TcpConnection tcpConnection,
    IMessageSerializationProvider messageSerializationProvider,
    ILogger<KeepAliveService> logger,
    KeepAliveOptions keepAliveOptions
) {
    private Timer? _deadTimer;
    private Timer? _keepAliveTimer;

    public void ResetDeadTimer()
    {
        logger.LogTrace("ResetDeadTimer: {Endpoint}", tcpConnection.Endpoint);
        _deadTimer?.Dispose();
        // One-shot: with the default DeadTime of 200 the timer fires once after 200000 ms.
        // Disposing the previous timer first means only the latest reset counts.
        _deadTimer = new Timer(OnDeadTimerEnds, null, keepAliveOptions.DeadTime * 1000, Timeout.Infinite);
    }

    public void ResetKeepAliveTimer()
    {
        logger.LogTrace("ResetKeepAliveTimer: {Endpoint}", tcpConnection.Endpoint);
        _keepAliveTimer?.Dispose();
        _keepAliveTimer = new Timer(
            OnKeepAliveTimerEnds,
            null,
            keepAliveOptions.KeepAliveInterval * 1000, // Keep alive interval in seconds
            keepAliveOptions.KeepAliveInterval * 1000  // Keep alive interval in seconds
        );
    }

    public void DisposeTimers()
    {
        _keepAliveTimer?.Dispose();
        _keepAliveTimer = null;

        _deadTimer?.Dispose();
        _deadTimer = null;
    }

    public void SendKeepAlive(bool isQuery)
    {
        logger.LogTrace("SendKeepAlive: {Endpoint} - {IsQuery}", tcpConnection.Endpoint, isQuery);
        ArraySegment<byte> data = messageSerializationProvider.GetBytes(new KeepAliveMessage { IsQuery = isQuery });
        tcpConnection.Send(data.ToArray());
    }

    private void OnKeepAliveTimerEnds(object? obj)
    {
        // Both timers start in the TcpConnection constructor, before any connection exists, so
        // ticks while not connected are skipped.
        if (tcpConnection?.Connected != true)
        {
            return;
        }

        SendKeepAlive(true);
    }

    private void OnDeadTimerEnds(object? obj)
    {
        if (tcpConnection?.Connected != true)
        {
            return;
        }

        logger.LogTrace("OnDeadTimerEnds: {Endpoint}", tcpConnection.Endpoint);

        // Cleared before closing, so the DisposeTimers call that Close makes has only the
        // keep-alive timer left to stop.
        _deadTimer?.Dispose();
        _deadTimer = null;

        tcpConnection.OnDeadConnection();
    }
}
