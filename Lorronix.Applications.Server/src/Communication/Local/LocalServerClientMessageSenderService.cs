/*
 * Serializes a message to JSON and hands it as a single argument to the server-client sender
 * service, together with a fixed property bag. The two overloads differ only in whether a
 * connection id is forwarded.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Lorronix.Communication.Messages;
using Lorronix.Library.Serialization;

namespace Lorronix.Applications.Server.Communication.Local;

internal sealed class LocalServerClientMessageSenderService : ILocalServerClientMessageSenderService
{
    /// <summary>
    /// The SignalRMethodName entry names the hub method clients receive;
    /// SignalRServerClientMessageSender reads it under this exact key, so renaming the key breaks
    /// delivery.
    /// </summary>
    private static readonly Dictionary<string, object> s_properties = new(StringComparer.Ordinal)
    {
        { "SignalRMethodName", "Query" }
    };

    private readonly IServerClientMessageSenderService _serverClientMessageSenderService;
    private readonly ISerializer _serializer;

    public LocalServerClientMessageSenderService(ISerializationService serializationService, IServerClientMessageSenderService serverClientMessageSenderService)
    {
        _serverClientMessageSenderService = serverClientMessageSenderService;
        // The JSON serializer is fetched once and reused for every send.
        _serializer = serializationService.GetJsonSerializer();
    }

    public async Task Send<T>(T data, CancellationToken cancellationToken) where T : Message
    {
        var argument = _serializer.Serialize(data);
        await _serverClientMessageSenderService.Send([argument], s_properties, cancellationToken);
    }

    public async Task Send<T>(string connectionId, T data, CancellationToken cancellationToken) where T : Message
    {
        var argument = _serializer.Serialize(data);
        await _serverClientMessageSenderService.Send(connectionId, [argument], s_properties, cancellationToken);
    }
}
