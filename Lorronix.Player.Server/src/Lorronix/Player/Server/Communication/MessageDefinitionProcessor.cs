/*
 * Turns a raw byte payload into a MessageDefinition by reading it as JSON with the player server's
 * serializer context. It then records the caller's principal on the message processor context and
 * passes the message to the message processor. Any failure along the way goes to the exception
 * service instead of reaching the caller.
 */
using Lorronix.Applications.Server.Communication;

using Lorronix.Communication.Messages;

using Lorronix.Library.Errors;
using Lorronix.Library.Serialization.Json;

using Lorronix.Player.Server.Serialization;

using System.Security.Claims;

using Microsoft.Extensions.Options;

namespace Lorronix.Player.Server.Communication;

/// <summary>
/// Provides protocol message definition processing facility for player server.
/// </summary>
internal sealed class MessageDefinitionProcessor : IMessageDefinitionProcessor
{
    private readonly IExceptionService _exceptionService;
    private readonly IMessageProcessor _messageProcessor;
    private readonly ISystemTextJsonSerializer _systemTextJsonSerializer;
    /// <summary>
    /// Taken from the options snapshot once per instance; Process writes the caller's principal
    /// into it because Handle receives only the message.
    /// </summary>
    private readonly MessageProcessorContext _messageProcessorContext;

    public MessageDefinitionProcessor(IExceptionService exceptionService, IMessageProcessor messageProcessor, IOptionsSnapshot<MessageProcessorContext> messageProcessorContextAccessor,
        ISystemTextJsonSerializer systemTextJsonSerializer)
    {
        _exceptionService = exceptionService;
        _messageProcessor = messageProcessor;
        _systemTextJsonSerializer = systemTextJsonSerializer;
        _messageProcessorContext = messageProcessorContextAccessor.Value;
    }

    public async Task Process(ClaimsPrincipal claimsPrincipal, byte[] data)
    {
        try
        {
            await using Stream byteStream = new MemoryStream(data);

            MessageDefinition messageDefinition = await _systemTextJsonSerializer
                .DeserializeAsync(byteStream, PlayerServerJsonSerializerContext.Default.MessageDefinition, CancellationToken.None);

            // Set before Handle so the message is processed with this caller's principal.
            _messageProcessorContext.ClaimsPrincipal = claimsPrincipal;

            _messageProcessor.Handle(messageDefinition);
        }
        catch (Exception exception)
        {
            // Deserialization and handling errors are reported here and not rethrown, so the
            // returned task still completes normally.
            _exceptionService.HandleException(exception);
        }
    }
}
