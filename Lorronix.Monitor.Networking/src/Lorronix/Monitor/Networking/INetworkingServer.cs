namespace Lorronix.Monitor.Networking;

/// <summary>
/// Represents a server: starts/stops it.
/// </summary>
public interface INetworkingServer
{
    /// <summary>
    /// Starts the server on a specified protocol and port.
    /// </summary>
    /// <param name="protocol">The protocol to use.</param>
    /// <param name="port">The port number to use.</param>
    /// <param name="cancellationToken">The token to monitor for cancellation requests.</param>
    /// <returns>A task that represents the asynchronous start operation.</returns>
    Task Start(string protocol, int port, CancellationToken cancellationToken);

    /// <summary>
    /// Stops the server.
    /// </summary>
    /// <param name="cancellationToken">The token to monitor for cancellation requests.</param>
    /// <returns>A task that represents the asynchronous stop operation.</returns>
    Task Stop(CancellationToken cancellationToken);
}
