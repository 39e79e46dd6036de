/*
 * Stores sessions as JSON on a stream the caller supplies. Load deserializes a Server record
 * through the generated ServerJsonSerializerContext, then rebuilds live sessions with the injected
 * SessionMapper. Save turns sessions into that record with the static Map and serializes it with
 * the same context.
 */
using System.Text.Json;
using Networking.Server.Sessions;
using Networking.Server.Serialization;

namespace Networking.Server.Persistence;

public class JsonSessionsPersistenceService : ISessionsPersistenceService
{
    private readonly SessionMapper _sessionMapper;

    public JsonSessionsPersistenceService(SessionMapper sessionMapper)
    {
        _sessionMapper = sessionMapper;
    }

    public async Task<IEnumerable<ISession>> Load(Stream stream)
    {
        Server server = await JsonSerializer.DeserializeAsync(stream, ServerJsonSerializerContext.Default.Server);

        return _sessionMapper.Map(server.Sessions);
    }

    public async Task Save(IEnumerable<ISession> sessions, Stream stream)
    {
        Server server = new Server
        {
            Sessions = SessionMapper.Map(sessions).ToArray()
        };
        await JsonSerializer.SerializeAsync(stream, server, ServerJsonSerializerContext.Default.Server);
    }
}
