using Lorronix.Communication.SignalR.Events;

namespace Lorronix.Communication.SignalR;

/// <summary>A SignalR hub connection that is built, started, stopped and disposed by its owner.</summary>
public interface IHubClient : IAsyncDisposable
{
    bool IsConnected { get; }

    event EventHandler<ConnectedEventArgs> OnConnected;

    event EventHandler<DisconnectedEventArgs> OnDisconnected;

    event EventHandler<ConnectionReestablishingEventArgs> OnConnectionReestablishing;

    event EventHandler<ConnectionReestablishedEventArgs> OnConnectionReestablished;

    Task Initialize(CancellationToken cancellationToken);

    Task Start(CancellationToken cancellationToken);

    Task Stop(CancellationToken cancellationToken);

    /// <summary>Registers a handler for the hub method <paramref name="method" />; the handler gets the arguments as <paramref name="parameterTypes" />.</summary>
    IDisposable On(string method, Type[] parameterTypes, Func<object?[], Task> handler);

    void Remove(string function);

    Task Send(string method, CancellationToken cancellationToken, params object?[]? args);
}
