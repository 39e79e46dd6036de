/*
 * Bridges gRPC client joins into the server's listener abstraction. Execute marks the listener
 * active and then only waits for its token, because connections arrive through AddConnection
 * rather than an accept loop. Each added connection is wrapped by the factory and passed to
 * NewConnectionProcessor if one is set.
 */
using Networking.Connection;
using Networking.Server.Abstractions.Listeners;

namespace Networking.Protocols.Socket.Server;

public class GrpcServerListener : IServerListener, IDisposable
{
    private readonly IClientConnectionFactory _clientConnectionFactory;

    public Action<IClientConnection>? NewConnectionProcessor { get; set; }
    public bool IsListening { get; private set; }

    public GrpcServerListener(IClientConnectionFactory clientConnectionFactory)
    {
        _clientConnectionFactory = clientConnectionFactory;
        NewConnectionProcessor = null;
    }

    public async Task Execute(CancellationToken cancellationToken)
    {
        IsListening = true;
        TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
        // The registration completes the wait when the token is cancelled. If the token is already
        // cancelled, the callback runs immediately.
        cancellationToken.Register(() =>
        {
            IsListening = false;
            tcs.SetResult(true);
        });
        await tcs.Task;
    }

    internal void AddConnection(INetworkConnection networkConnection)
    {
        IClientConnection clientConnection = _clientConnectionFactory.Create(networkConnection);
        // When no processor is assigned, the created client connection is not handed anywhere.
        NewConnectionProcessor?.Invoke(clientConnection);
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            IsListening = false;
        }
    }
}
