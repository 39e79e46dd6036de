/*
 * Wraps a single hub client from the factory. Initialize replaces any earlier client, subscribes
 * to its disconnect event and registers the receive callback, and Start must come after it before
 * messages flow. Incoming strings are deserialized into message definitions, and outgoing strings
 * go out through the server method name. Disposing and re-initializing both detach the disconnect
 * handler first, so only the current client can raise OnDisconnected.
 */
using Microsoft.Extensions.Logging;
using Lorronix.Communication.Constants;
using Lorronix.Communication.Messages;
using Lorronix.Communication.Serialization;
using Lorronix.Communication.SignalR.Events;

namespace Lorronix.Communication.SignalR
{
    /// <summary>
    /// Keeps one hub client: messages the server sends through "Query" go to <see cref="Handler"/> on
    /// <see cref="Dispatcher"/>; a "ClientConnectionRefused" message raises <see cref="OnConnectionRefused"/>.
    /// </summary>
    public sealed class SignalRConnector(IHubClientFactory hubClientFactory, ICommunicationSerializer communicationSerializer,
        ILogger<SignalRConnector> logger) : ISignalRConnector, IAsyncDisposable
    {
        /// <summary>
        /// Null before Initialize and after TryToDisposeHubClient. In that state Stop and Send
        /// return a completed task and IsConnected is false, but Start must only be called after
        /// Initialize.
        /// </summary>
        private IHubClient? _hubClient;

        /// <summary>
        /// Setting this changes which thread Handler runs on; the default runs it inline on the
        /// receiving callback.
        /// </summary>
        public Action<Action> Dispatcher { get; set; } = action => action();

        public Action<MessageDefinition> Handler { get; set; } = _ => { };

        public bool IsConnected => _hubClient?.IsConnected ?? false;

        /// <summary>
        /// Raised directly on the receiving callback, not through Dispatcher.
        /// </summary>
        public event EventHandler<ConnectionRefusedEventArgs> OnConnectionRefused = (_, _) => { };

        public event EventHandler<DisconnectedEventArgs> OnDisconnected = (_, _) => { };

        public async Task Initialize(string hubClientName, Uri hubUri, CancellationToken cancellationToken)
        {
            // Disposes any earlier client without stopping it, so calling Initialize twice leaves
            // one client with one set of subscriptions.
            await TryToDisposeHubClient(false);
            _hubClient = hubClientFactory.Create(hubClientName, hubUri);
            await _hubClient.Initialize(cancellationToken);
            _hubClient.OnDisconnected += OnHubClientDisconnected;
            // The callback declares exactly one string argument, which OnReceived reads as
            // arguments[0].
            _hubClient.On(ParameterNames.ClientMethodName, [typeof(string)], OnReceived);
        }

        public Task Start(CancellationToken cancellationToken) => _hubClient!.Start(cancellationToken);

        public Task Stop(CancellationToken cancellationToken) => _hubClient?.Stop(cancellationToken) ?? Task.CompletedTask;

        public Task Send(string data, CancellationToken cancellationToken)
            => _hubClient?.Send(ParameterNames.ServerMethodName, cancellationToken, data) ?? Task.CompletedTask;

        /// <summary>
        /// Drops the hub client, stopping its connection first when <paramref name="stop"/> is set; its
        /// closing raises no <see cref="OnDisconnected"/>.
        /// </summary>
        public async Task TryToDisposeHubClient(bool stop)
        {
            if (_hubClient is null)
            {
                return;
            }

            _hubClient.OnDisconnected -= OnHubClientDisconnected;
            if (stop)
            {
                await _hubClient.Stop(CancellationToken.None);
            }

            await _hubClient.DisposeAsync();
            _hubClient = null;
        }

        public async ValueTask DisposeAsync() => await TryToDisposeHubClient(false);

        private Task OnReceived(object?[] arguments)
        {
            var messageDefinition = communicationSerializer.Deserialize<MessageDefinition>((string)arguments[0]!);
            logger.LogDebug("Received: {Type}", messageDefinition.Type);
            if (messageDefinition.Type == CommandNames.ClientConnectionRefused)
            {
                OnConnectionRefused(this, new ConnectionRefusedEventArgs(messageDefinition.Data));
            }
            else
            {
                // The lambda captures the deserialized definition, so Dispatcher may run it later
                // on another thread.
                Dispatcher(() => Handler(messageDefinition));
            }

            return Task.CompletedTask;
        }

        private void OnHubClientDisconnected(object? sender, DisconnectedEventArgs e) => OnDisconnected(this, e);
    }
}

namespace Lorronix.Communication.SignalR.Events
{
    public class ConnectionRefusedEventArgs(string? reason) : EventArgs
    {
        public string? Reason { get; } = reason;
    }
}
