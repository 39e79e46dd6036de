/*
 * Wraps one SignalR HubConnection at a time and turns its lifecycle into the client's own events.
 * Initialize disposes any earlier connection, gets a new connection and its URI from the injected
 * factory, and hooks the Reconnecting, Reconnected and Closed handlers. Start then retries
 * StartAsync until the connection reports Connected. After that, the handlers forward state
 * changes as OnConnectionReestablishing, OnConnectionReestablished and OnDisconnected. On, Remove
 * and Send act on the connection Initialize last created, so Initialize must run before Start, On
 * or Send.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Logging;
using Lorronix.Communication.SignalR;
using Lorronix.Communication.SignalR.Events;

namespace Lorronix.Communication.Protocols.SignalR;

public class HubClient(
    HubClientOptions hubClientOptions,
    Func<(Uri? Uri, HubConnection? HubConnection)> hubConnectionFactory,
    ILogger logger) : IHubClient, IAsyncDisposable
{
    protected readonly HubClientOptions _hubClientOptions = hubClientOptions;
    private readonly Func<(Uri? Uri, HubConnection? HubConnection)> _hubConnectionFactory = hubConnectionFactory;
    protected readonly ILogger _logger = logger;

    private Uri? _uri;
    /// <summary>
    /// The connection id recorded right after StartAsync. IsConnected compares against it to tell a
    /// Reconnecting connection that already has a new id from one that still has the id it got at
    /// Start.
    /// </summary>
    private string? _currentConnectionId;

    internal HubConnection? _hubConnection;

    /// <summary>
    /// True when the connection has a non-empty id and is either Connected, or Reconnecting with an
    /// id other than _currentConnectionId. Example: started with id "a", then Reconnecting still
    /// with "a" gives false, while Reconnecting with "b" gives true.
    /// </summary>
    public bool IsConnected => _hubConnection is not null
        && (_hubConnection.State == HubConnectionState.Connected
            || (_hubConnection.State == HubConnectionState.Reconnecting && !string.Equals(_hubConnection.ConnectionId, _currentConnectionId, StringComparison.Ordinal)))
        && !string.IsNullOrEmpty(_hubConnection.ConnectionId);

    public string? ConnectionId
    {
        get => _hubConnection?.ConnectionId;
    }

    /// <summary>
    /// Each event starts with a no-op handler, so raising it needs no null check even when nothing
    /// has subscribed.
    /// </summary>
    public event EventHandler<ConnectedEventArgs> OnConnected = static (_, _) => { };
    public event EventHandler<DisconnectedEventArgs> OnDisconnected = static (_, _) => { };
    public event EventHandler<ConnectionReestablishingEventArgs> OnConnectionReestablishing = static (_, _) => { };
    public event EventHandler<ConnectionReestablishedEventArgs> OnConnectionReestablished = static (_, _) => { };

    public async Task Initialize(CancellationToken cancellationToken)
    {
        // Disposing first means a second Initialize replaces the connection rather than keeping
        // two. Handlers added with On to the old connection do not move to the new one.
        await TryToDisposeHubConnection();

        (Uri? uri, HubConnection? hubConnection) = _hubConnectionFactory();

        _uri = uri;
        _hubConnection = hubConnection;

        _hubConnection.Reconnecting += OnHubConnectionReconnecting;
        _hubConnection.Reconnected += OnHubConnectionReconnected;
        _hubConnection.Closed += OnHubConnectionClosed;

        _logger.LogInformation("Connection initialized: [Uri = {Uri}]", _uri);
    }

    public async Task Start(CancellationToken cancellationToken)
    {
        bool connected = false;

        do
        {
            try
            {
                _logger.LogInformation("Trying to connect: [Uri = {Uri}]", _uri);

                // ConnectionTimeout is read as seconds and linked with the caller's token. With a
                // value of 10, the attempt is cancelled after 10 seconds or when the caller
                // cancels, whichever comes first.
                using (var cancellationTokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(_hubClientOptions.ConnectionTimeout!.Value)))
                using (var cancellationTokenSourceLinked = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, cancellationTokenSource.Token))
                {
                    await Task.Run(() => _hubConnection!.StartAsync(cancellationTokenSourceLinked.Token), cancellationTokenSourceLinked.Token);

                    _currentConnectionId = _hubConnection.ConnectionId;
                }

                // If the caller cancelled after a start attempt completed, the loop ends here
                // without checking the state or raising OnConnected.
                if (cancellationToken.IsCancellationRequested)
                {
                    break;
                }

                ProcessConnection(ref connected);
            }
            catch (HttpRequestException exception)
            {
                // An HTTP failure ends Start for good. An InvalidOperationException below is
                // logged and the loop retries at once, with no delay. Any other exception is not
                // caught and leaves Start.
                _logger.LogError(exception, "Error trying to start Hub Connection: [Uri = {Uri}]", _uri);

                break;
            }
            catch (InvalidOperationException exception)
            {
                // Server may not have started or has been stopped.
                _logger.LogError(exception, "Error trying to start Hub Connection, server could be restarting or stopped: [Uri = {Uri}]", _uri);
            }
        }
        while (!connected);
    }

    /// <summary>
    /// Sets connected from the connection's current state, which is what ends Start's loop.
    /// OnConnected is raised, with the transport name, only when the state is Connected.
    /// </summary>
    internal void ProcessConnection(ref bool connected)
    {
        string? hubConnectionCurrentTransport = _hubConnection?.GetCurrentTransport();

        _logger.LogInformation("Connection state: [Uri = {Uri}] [State = {State}] [Transport = {Transport}]", _uri, _hubConnection!.State, hubConnectionCurrentTransport);

        connected = _hubConnection.State == HubConnectionState.Connected;

        if (connected)
        {
            _logger.LogInformation("Connected: [Uri = {Uri}] [Transport = {Transport}]", _uri, hubConnectionCurrentTransport);

            OnConnected(this, new ConnectedEventArgs(hubConnectionCurrentTransport));
        }
    }

    public async Task Stop(CancellationToken cancellationToken)
    {
        if (_hubConnection != null)
        {
            // Read before StopAsync so the log names the connection that was stopped.
            string? hubConnectionID = _hubConnection.ConnectionId;

            await _hubConnection.StopAsync(cancellationToken);

            _logger.LogInformation("Connection stopped: [Uri = {Uri}] [ConnectionId = {ConnectionId}]", _uri, hubConnectionID);
        }
    }

    /// <summary>
    /// Forwards the optional closing exception as OnDisconnected and completes synchronously.
    /// </summary>
    internal Task OnHubConnectionClosed(Exception? arg)
    {
        _logger.LogInformation(arg, "Connection closed: [Uri = {Uri}] [ConnectionId = {ConnectionId}]", _uri, _hubConnection?.ConnectionId);

        OnDisconnected(this, new DisconnectedEventArgs(arg));

        return Task.CompletedTask;
    }

    internal Task OnHubConnectionReconnecting(Exception? exception)
    {
        _logger.LogInformation(exception, "Reconnecting: [Uri = {Uri}]", _uri);

        OnConnectionReestablishing(this, new ConnectionReestablishingEventArgs(exception));

        return Task.CompletedTask;
    }

    /// <summary>
    /// Gets the new connection id from the Reconnected event and reports it together with the
    /// transport in use after reconnecting.
    /// </summary>
    internal Task OnHubConnectionReconnected(string? connectionId)
    {
        string? hubConnectionCurrentTransport = _hubConnection!.GetCurrentTransport();

        _logger.LogInformation("Reconnected: [Uri = {Uri}] [ConnectionId = {ConnectionId}] [Transport = {Transport}]", _uri, connectionId, hubConnectionCurrentTransport);

        OnConnectionReestablished(this, new ConnectionReestablishedEventArgs(hubConnectionCurrentTransport, connectionId));

        return Task.CompletedTask;
    }

    /// <summary>
    /// Requires Initialize to have run. Disposing the returned IDisposable unregisters this
    /// handler.
    /// </summary>
    public IDisposable On(string method, Type[] parameterTypes, Func<object?[], Task> handler)
        => _hubConnection!.On(method, parameterTypes, handler);

    /// <summary>
    /// Drops every handler registered for the method name. It does nothing when there is no
    /// connection, and an ObjectDisposedException is logged instead of thrown.
    /// </summary>
    public void Remove(string function)
    {
        if (_hubConnection is not null)
        {
            try
            {
                _hubConnection.Remove(function);

                _logger.LogInformation("Hub Connection method {HubMethod} removed from {HubConnectionID}.", function, _hubConnection.ConnectionId);
            }
            catch (ObjectDisposedException exception)
            {
                _logger.LogError(exception, "Error removing Hub Connection method: {HubMethod}.", function);
            }
        }
    }

    /// <summary>
    /// Returns without sending when there is no connection or IsConnected is false.
    /// </summary>
    public async Task Send(string method, CancellationToken cancellationToken, params object?[]? args)
    {
        if (_hubConnection is null)
        {
            return;
        }

        try
        {
            if (IsConnected)
            {
                await DoSend(_hubConnection, method, args, cancellationToken);
            }
        }
        catch (ObjectDisposedException exception)
        {
            _logger.LogError(exception, "Error sending Hub Connection message {HubMethod} with args {HubMethodArgs}: [Uri = {Uri}] [ConnectionId = {ConnectionId}]", method, args, _uri, _hubConnection.ConnectionId);
        }
    }

    /// <summary>
    /// Overridable send step. When the size check reports that MaximumMessageSize was reached, the
    /// computed size is logged as critical, and the message still goes to SendCoreAsync.
    /// </summary>
    protected virtual async Task DoSend(HubConnection hubConnection, string method, object?[]? args, CancellationToken cancellationToken)
    {
        if (hubConnection.MaximumMessageSizeReached(null, method, args, _hubClientOptions.MaximumMessageSize))
        {
            int messageSize = hubConnection.InvocationMessageByteCount(null, method, args);

            _logger.LogCritical("The maximum message size ({MessageSize}B > {MaximumMessageSize}B) was exceeded.", messageSize, _hubClientOptions.MaximumMessageSize);
        }

        await hubConnection.SendCoreAsync(method, args, cancellationToken);
    }

    /// <summary>
    /// Clears the URI and disposes the connection through the same helper that Initialize uses.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        _uri = null;

        await TryToDisposeHubConnection();

        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Detaches Closed before disposing, so closing the connection here does not reach
    /// OnDisconnected. It then nulls the field, so repeated calls do nothing.
    /// </summary>
    private async Task TryToDisposeHubConnection()
    {
        if (_hubConnection != null)
        {
            _hubConnection.Closed -= OnHubConnectionClosed;

            await _hubConnection.DisposeAsync().ConfigureAwait(false);

            _hubConnection = null;
        }
    }
}
