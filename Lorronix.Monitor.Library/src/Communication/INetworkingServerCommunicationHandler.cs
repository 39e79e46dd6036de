using Lorronix.Communication.Data;

namespace Lorronix.Monitor.Library.Communication;

/// <summary>
///     Defines a component to deal with communications about networking server.
/// </summary>
public interface INetworkingServerCommunicationHandler
{
    /// <summary>
    ///     Start the networking server.
    /// </summary>
    /// <param name="data">The process associated with it.</param>
    /// <param name="cancellationToken">The cancellation token used to cancel the task execution.</param>
    Task StartNetworkingServer(ProcessData data, CancellationToken cancellationToken);

    /// <summary>
    ///     Stops the networking server.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token used to cancel the task execution.</param>
    Task StopNetworkingServer(CancellationToken cancellationToken);
}
