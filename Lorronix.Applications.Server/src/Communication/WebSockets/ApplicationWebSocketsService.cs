/*
 * Processes WebSocket data by passing the raw bytes, together with the current request's user, to
 * the message definition processor. The user comes from IHttpContextAccessor, so Process relies on
 * running while a request context is available.
 */
using Microsoft.AspNetCore.Http;
using Lorronix.Library.Services.Communication.WebSockets;

namespace Lorronix.Applications.Server.Communication.WebSockets;

internal sealed class ApplicationWebSocketsService : WebSocketsService
{
    private readonly IHttpContextAccessor _httpContextAccessor;
    private readonly IMessageDefinitionProcessor _messageDefinitionProcessor;

    public ApplicationWebSocketsService(IHttpContextAccessor httpContextAccessor, IMessageDefinitionProcessor messageDefinitionProcessor)
    {
        _httpContextAccessor = httpContextAccessor;
        _messageDefinitionProcessor = messageDefinitionProcessor;
    }

    protected override async Task Process(byte[] data)
    {
        await _messageDefinitionProcessor.Process(_httpContextAccessor.HttpContext!.User, data);
    }
}
