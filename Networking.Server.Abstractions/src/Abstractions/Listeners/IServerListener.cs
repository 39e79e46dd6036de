using System;
using System.Threading;
using System.Threading.Tasks;
using Networking.Connection;

namespace Networking.Server.Abstractions.Listeners;

/// <summary>
/// Contract that defines a server listener for handling inbound client connections.
/// </summary>
public interface IServerListener : IDisposable
{
    /// <summary>
    /// Gets or sets a callback that will take care of new client connections on this listener.
    /// </summary>
    Action<IClientConnection> NewConnectionProcessor { get; set; }

    /// <summary>
    /// Gets a value indicating whether the listener is currently listening for connections (is ready to receive new connections).
    /// </summary>
    bool IsListening { get; }

    /// <summary>
    /// Processes the server listener, (re)starts communication, handles new connections and when exits,
    /// stops the communication and stops listening for new connections.
    /// </summary>
    /// <param name="cancellationToken">
    /// A token that can be used to cancel the communication and stop all processes on the listener.
    /// </param>
    /// <returns>A task that represents the asynchronous thread.</returns>
    /// <exception cref="InvalidOperationException">If NewConnectionProcessor callback is not set or is null.</exception>
    /// <exception cref="System.IO.IOException">
    /// If stream is not closed and could not be reconnect (e.g. during reconnecting attempts)
    /// or we still try to operate on the closed socket if we were able to reconnect.
    /// </exception>
    /// <exception cref="System.Net.WebSockets.WebSocketException">
    /// If an error occurred during receiving data from a client.
    /// </exception>
    /// <exception cref="OperationCanceledException">If cancellation has occurred during some operation.</exception>
    /// <exception cref="ObjectDisposedException">If the client/listener has been disposed.</exception>
    Task Execute(CancellationToken cancellationToken);
}
