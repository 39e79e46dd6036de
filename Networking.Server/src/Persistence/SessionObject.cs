/*
 * Saved form of a session object: id, authorized client, creation time, MessageParam-keyed
 * properties and behaviours keyed by id.
 */
using Networking.Messages;

namespace Networking.Server.Persistence;

public class SessionObject
{
    public string ObjectId { get; set; }

    public string AuthorizedClientId { get; set; }

    public long CreationTimeMs { get; set; }

    public IDictionary<MessageParam, MessageParam> Properties { get; set; }

    public IDictionary<string, SessionBehaviour> Behaviours { get; set; }
}
