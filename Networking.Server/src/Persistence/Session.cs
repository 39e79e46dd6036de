/*
 * Saved form of one session: its id, objects, client ids and properties with string keys.
 */
using Networking.Messages;

namespace Networking.Server.Persistence;

public class Session
{
    public string SessionId { get; set; }

    public SessionObject[] SessionObjects { get; set; }

    public SessionClient[] SessionClients { get; set; }

    public IDictionary<string, MessageParam> Properties { get; set; }
}
