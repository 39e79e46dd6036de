namespace Lorronix.Monitor.Library.Communication;

/// <summary>
///     Defines a component to deal with communications about user operations.
/// </summary>
public interface IAuthenticationCommunicationHandler
{
    /// <summary>
    ///     Authenticates a user session in the foundation by the specified host.
    /// </summary>
    /// <param name="host">The host.</param>
    /// <param name="cancellationToken">The cancellation token used to cancel the task execution.</param>
    Task Auth(string host, CancellationToken cancellationToken);
}
