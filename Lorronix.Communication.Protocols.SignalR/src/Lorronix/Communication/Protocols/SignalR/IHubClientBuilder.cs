namespace Lorronix.Communication.Protocols.SignalR;

/// <summary>
/// Defines the contract for a component that configures the connection used by a SignalR hub client.
/// </summary>
public interface IHubClientBuilder
{
    /// <summary>
    /// Gets the name associated with this SignalR hub client.
    /// </summary>
    string Name { get; }

    /// <summary>
    /// Configures the HTTP-based connection options used to connect to the SignalR hub.
    /// </summary>
    void ConfigureConnection(Microsoft.AspNetCore.Http.Connections.Client.HttpConnectionOptions options);
}
