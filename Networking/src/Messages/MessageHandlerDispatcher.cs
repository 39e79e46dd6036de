/*
 * Routes each received message to the handlers registered for its runtime type. At construction,
 * every handler must derive directly from a generic base whose definition equals
 * GenericTypeDefinition. The first generic argument of that base, paired with the type provider's
 * value for it, becomes the lookup key. OnReceive builds the same key from the message and calls
 * the abstract HandleMessage once per handler, in registration order. With no match, the optional
 * fallback in the options runs, and an error is logged unless it returns true. The generic
 * subclass casts each handler to its handler type before passing it on.
 */
using Microsoft.Extensions.Logging;
using Networking.Connection;
using Networking.MessageHandlers;
using Networking.Serialization;

namespace Networking.Messages;

public abstract class MessageHandlerDispatcher
{
    /// <summary>
    /// Keyed by the provider's int together with the type, so lookups only hit when the provider
    /// returns the same value for a type at registration and at receive time.
    /// </summary>
    private readonly Dictionary<(int, Type), IEnumerable<IMessageHandler>> _messageHandlersMap;
    private readonly IServiceProvider _serviceProvider;
    private readonly IMessageTypeProvider _messageTypeProvider;
    private readonly ILogger _logger;
    private readonly MessageHandlerDispatcherOptions _messageHandlerDispatcherOptions;

    /// <summary>
    /// Read inside the base constructor, so an override must not depend on anything a derived
    /// constructor body sets.
    /// </summary>
    protected abstract Type GenericTypeDefinition { get; }

    protected abstract void HandleMessage(IClientConnection clientConnection, IMessageHandler messageHandler,
        IMessage message);

    protected MessageHandlerDispatcher(IServiceProvider serviceProvider,
        IEnumerable<IMessageHandler> messageHandlers, IMessageTypeProvider messageTypeProvider,
        ILogger<MessageHandlerDispatcher> logger, MessageHandlerDispatcherOptions messageHandlerDispatcherOptions)
    {
        _serviceProvider = serviceProvider;
        _messageTypeProvider = messageTypeProvider;
        _logger = logger;
        _messageHandlerDispatcherOptions = messageHandlerDispatcherOptions;
        // Building the map here makes a handler with the wrong base type fail at construction,
        // before any message arrives.
        _messageHandlersMap = CreateMessageHandlersMap(messageHandlers);
    }

    public void OnReceive(IClientConnection clientConnection, IMessage message)
    {
        var messageType = message.GetType();
        var tuple = (_messageTypeProvider.GetValueForType(messageType), messageType);

        if (_messageHandlersMap.TryGetValue(tuple, out var handlers))
        {
            foreach (var handler in handlers)
            {
                _logger.LogTrace("Handle message: [MessageHandler = {MessageHandler}] [Message = {Message}]",
                    handler, message);
                HandleMessage(clientConnection, handler, message);
            }
        }
        else
        {
            // With no fallback configured the result is null. Null is not true, so the error below
            // is logged; it is also logged when the fallback returns false.
            var result = _messageHandlerDispatcherOptions.NoMessageHandlerProcessor?.Invoke(_serviceProvider, message);
            if (result != true)
            {
                _logger.LogError("No handler registered for: [Message = {Message}]", message);
            }
        }
    }

    private Dictionary<(int, Type), IEnumerable<IMessageHandler>> CreateMessageHandlersMap(
        IEnumerable<IMessageHandler> messageHandlers)
    {
        var map = new Dictionary<(int, Type), IEnumerable<IMessageHandler>>();

        foreach (var messageHandler in messageHandlers)
        {
            var handlerType = messageHandler.GetType();
            // Only the immediate base is inspected. A handler deriving from Base<Msg> passes, but
            // one deriving from an intermediate non-generic class that itself derives from
            // Base<Msg> fails the check below.
            var baseType = handlerType.BaseType!;

            if (!baseType.IsGenericType || baseType.GetGenericTypeDefinition() != GenericTypeDefinition)
            {
                throw new InvalidOperationException();
            }

            // The first generic argument of the handler's base is taken as the message type it
            // handles.
            var type = baseType.GetGenericArguments()[0];
            var tuple = (_messageTypeProvider.GetValueForType(type), type);

            // Lists are created on first sight of a key. Several handlers for one message type
            // share a list, and a handler instance registered twice is called twice.
            if (!map.TryGetValue(tuple, out var handlers))
            {
                var handlerList = new List<IMessageHandler>();
                map[tuple] = handlerList;
                handlers = handlerList;
            }

            ((List<IMessageHandler>)handlers).Add(messageHandler);
        }

        return map;
    }
}

public abstract class MessageHandlerDispatcher<TMessageHandler> : MessageHandlerDispatcher
    where TMessageHandler : IMessageHandler
{
    protected MessageHandlerDispatcher(IServiceProvider serviceProvider,
        IEnumerable<IMessageHandler> messageHandlers, IMessageTypeProvider messageTypeProvider,
        ILoggerFactory loggerFactory, MessageHandlerDispatcherOptions messageHandlerDispatcherOptions)
        : base(serviceProvider, messageHandlers, messageTypeProvider, loggerFactory.CreateLogger<MessageHandlerDispatcher>(), messageHandlerDispatcherOptions)
    {
    }

    protected override void HandleMessage(IClientConnection clientConnection, IMessageHandler messageHandler, IMessage message)
    {
        // A registered handler that does not implement TMessageHandler throws InvalidCastException
        // here, at dispatch time.
        HandleMessage(clientConnection, (TMessageHandler)messageHandler, message);
    }

    protected abstract void HandleMessage(IClientConnection clientConnection,
        TMessageHandler messageHandler, IMessage message);
}
