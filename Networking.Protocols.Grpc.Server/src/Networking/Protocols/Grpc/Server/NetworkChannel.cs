/*
 * Implements the gRPC service that carries byte messages both ways for clients identified by the
 * X-Networking-ClientId request header. Subscribe opens a stream for one client: it creates an
 * unbounded queue, subscribes a handler to the shared publisher and joins the client into
 * ClientsMap. It then yields queued messages until the call is cancelled. Outgoing data from a
 * connection is published with its client id, and each active handler checks that id so only the
 * matching client's queue receives it. Send carries data from client to server and waits until
 * that client has subscribed before handing it over.
 */
using Microsoft.Extensions.Logging;
using Networking.Protocols.Grpc.Shared;
using ProtoBuf.Grpc;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Channels;

namespace Networking.Protocols.Grpc.Server;

internal sealed class NetworkChannel : INetworkChannel
{
    private readonly ClientsMap _clientsMap;
    private readonly ILogger<NetworkChannel> _logger;
    private readonly MessagePipe.IPublisher<(string clientId, CallContext callContext, Message message)> _publisher;
    private readonly MessagePipe.ISubscriber<(string clientId, CallContext callContext, Message message)> _subscriber;
    /// <summary>
    /// Holds one queue per subscribed client id. An existing entry also rejects a second concurrent
    /// subscription for the same id.
    /// </summary>
    private readonly ConcurrentDictionary<string, Channel<Message>> _clientChannels = new(StringComparer.Ordinal);

    public NetworkChannel(ClientsMap clientsMap,
        ILogger<NetworkChannel> logger,
        MessagePipe.IPublisher<(string clientId, CallContext callContext, Message message)> publisher,
        MessagePipe.ISubscriber<(string clientId, CallContext callContext, Message message)> subscriber)
    {
        _clientsMap = clientsMap;
        _logger = logger;
        _publisher = publisher;
        _subscriber = subscriber;
    }

    public async ValueTask Send(Message message, CallContext context = default)
    {
        var clientId = context.RequestHeaders?.Get("X-Networking-ClientId")?.Value;
        if (string.IsNullOrEmpty(clientId))
        {
            _logger.LogError("No {HeaderName} header found: {Peer}", "X-Networking-ClientId", context.ServerCallContext?.Peer);
            return;
        }

        // Polls every 100 ms until Subscribe has joined this client, so data sent before the
        // stream opens waits instead of being dropped. Cancelling the call ends the wait because
        // Task.Delay throws.
        while (!_clientsMap.Contains(clientId))
        {
            await Task.Delay(100, context.CancellationToken);
        }

        // Delivers the data synchronously to the connection's OnMessageReceived handlers.
        _clientsMap.Get(clientId)!.ReceiveMessage(message.Data);
    }

    internal void SendToClient(string clientId, CallContext callContext, Message message)
    {
        _publisher.Publish((clientId, callContext, message));
    }

    public IAsyncEnumerable<Message> Subscribe(CallContext context = default)
    {
        // Only the iterator is returned here. None of its code, including the header check, runs
        // until the caller starts enumerating.
        return SubscribeAsyncImpl(context);
    }

    private async IAsyncEnumerable<Message> SubscribeAsyncImpl(CallContext context)
    {
        var clientId = context.RequestHeaders?.Get("X-Networking-ClientId")?.Value;
        if (string.IsNullOrEmpty(clientId))
        {
            _logger.LogError("No {HeaderName} header found: {Peer}", "X-Networking-ClientId", context.ServerCallContext?.Peer);
            yield break;
        }

        // The queue is unbounded, so writes from the handler never wait on a slow reader.
        var channel = Channel.CreateUnbounded<Message>();
        if (!this._clientChannels.TryAdd(clientId, channel))
        {
            _logger.LogError("Client {ClientId} is already subscribed: {Peer}", clientId, context.ServerCallContext?.Peer);
            yield break;
        }
        // The handler is subscribed before the join, so a message sent as soon as the connection
        // is announced already finds a subscriber and a registered queue.
        var subscription = _subscriber.Subscribe(Handler(clientId));

        _clientsMap.TryToJoin(clientId, context, this);
        while (true)
        {
            Message message;
            try
            {
                // When the call's token is cancelled while waiting here,
                // OperationCanceledException runs the cleanup below.
                message = await channel.Reader.ReadAsync(context.CancellationToken).ConfigureAwait(false);
            }
            catch (OperationCanceledException ex)
            {
                _logger.LogWarning(ex, "Unhandled");
                // Cleanup runs in this order: remove the client (which raises its disconnected
                // event), stop receiving published messages, then free the id for a later
                // subscription.
                _clientsMap.TryToRemove(clientId);
                subscription.Dispose();
                this._clientChannels.TryRemove(clientId, out _);
                yield break;
            }

            yield return message;

            // Also checked after each yield, because cancellation may arrive while the caller is
            // consuming a message rather than waiting in ReadAsync.
            if (context.CancellationToken.IsCancellationRequested)
            {
                _clientsMap.TryToRemove(clientId);
                subscription.Dispose();
                this._clientChannels.TryRemove(clientId, out _);
                break;
            }
        }
    }

    /// <summary>
    /// Builds the callback for one subscription. Each published tuple reaches every subscribed
    /// handler, so the callback filters on the id captured here.
    /// </summary>
    private Action<(string clientId, CallContext callContext, Message message)> Handler(string clientId)
    {
        return async void (data) =>
        {
            if (!data.clientId.Equals(clientId, StringComparison.Ordinal))
            {
                return;
            }
            // Writes without a token. Because the queue is unbounded, the write completes without
            // waiting.
            await _clientChannels[clientId].Writer.WriteAsync(data.message, CancellationToken.None);
        };
    }
}
