/*
 * Dispatches a message definition to every registered handler whose CanHandle accepts its type, in
 * enumeration order, and rejects types that no handler accepts.
 */
using System.Linq;
using Microsoft.Extensions.Logging;
using Lorronix.Communication.Messages;

namespace Lorronix.Applications.Server.Communication;

internal sealed class MessageProcessor : IMessageProcessor
{
    private readonly IEnumerable<IMessageHandler> _messageHandlers;
    private readonly ILogger<MessageProcessor> _logger;

    public MessageProcessor(IEnumerable<IMessageHandler> messageHandlers, ILogger<MessageProcessor> logger)
    {
        _messageHandlers = messageHandlers;
        _logger = logger;
    }

    public void Handle(MessageDefinition messageDefinition)
    {
        _logger.LogDebug("Received data: [Type = {Type}] [Data = {Data}]", messageDefinition.Type, messageDefinition.Data);

        // Materialized so the filter runs once and the emptiness check below sees the same
        // handlers that were called.
        var messageHandlers = _messageHandlers.Where(messageHandler => messageHandler.CanHandle(messageDefinition.Type)).ToArray();

        foreach (var messageHandler in messageHandlers)
        {
            messageHandler.Handle(messageDefinition);
        }

        // Checked after dispatch: an unmatched type throws NotSupportedException, while an
        // exception from any handler stops the remaining ones and propagates.
        if (!messageHandlers.Any())
        {
            throw new NotSupportedException("Message handler not implemented: " + messageDefinition.Type);
        }
    }
}
