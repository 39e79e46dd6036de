/*
 * Serializes a message to JSON and forwards it as a one-element argument array, with a fixed
 * property bag naming the Query method, to the general server message sender service. The two
 * overloads differ only in passing a connection id along, and the class mirrors the client-facing
 * sender except for its target service.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Lorronix.Communication.Messages;
using Lorronix.Library.Serialization;
using Lorronix.Library.Services.Communication;

namespace Lorronix.Applications.Server.Communication.Local;

internal sealed class LocalServerMessageSenderService : ILocalServerMessageSenderService
{
    /// <summary>
    /// Shared by every send from this class; the key is compared ordinally, so its casing must
    /// match what the receiving sender looks up.
    /// </summary>
    private static readonly Dictionary<string, object> s_properties = new(StringComparer.Ordinal)
    {
        { "SignalRMethodName", "Query" }
    };

    private readonly IServerMessageSenderService _serverMessageSenderService;
    private readonly ISerializer _serializer;

    public LocalServerMessageSenderService(ISerializationService serializationService, IServerMessageSenderService serverMessageSenderService)
    {
        _serverMessageSenderService = serverMessageSenderService;
        _serializer = serializationService.GetJsonSerializer();
    }

    public async Task Send<T>(T data, CancellationToken cancellationToken) where T : Message
    {
        var argument = _serializer.Serialize(data);
        await _serverMessageSenderService.Send([argument], s_properties, cancellationToken);
    }

    public async Task Send<T>(string connectionId, T data, CancellationToken cancellationToken) where T : Message
    {
        var argument = _serializer.Serialize(data);
        await _serverMessageSenderService.Send(connectionId, [argument], s_properties, cancellationToken);
    }
}
