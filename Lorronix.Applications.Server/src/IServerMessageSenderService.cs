namespace Lorronix.Applications.Server;

/// <summary>
/// Interface for server messaging system. Provides methods for sending messages to clients.
/// </summary>
public interface IServerMessageSenderService
{
    /// <summary>
    /// Sends a message of generic type to all clients connected.
    /// </summary>
    /// <typeparam name="T">The type of the message being sent.</typeparam>
    /// <param name="data">The message data to be sent to all clients.</param>
    /// <param name="cancellationToken">A cancellation token to observe while waiting for the task to complete.</param>
    /// <returns>A <see cref="Task"/> that represents the asynchronous operation.</returns>
    Task SendAsync<T>(T data, CancellationToken cancellationToken);

    /// <summary>
    /// Sends a message of a specific type to a client identified by the given connection ID.
    /// </summary>
    /// <typeparam name="T">The type of the message being sent to the client.</typeparam>
    /// <param name="connectionId">The unique identifier of the client connection.</param>
    /// <param name="data">The message payload to send to the client.</param>
    /// <param name="cancellationToken">A <see cref="CancellationToken"/> token to observe while waiting for the task to complete.</param>
    /// <returns>A <see cref="Task"/> that represents the asynchronous operation of sending the message.</returns>
    Task SendAsync<T>(string connectionId, T data, CancellationToken cancellationToken);
}
