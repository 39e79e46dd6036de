/*
 * Holds an id and a property dictionary. The parameterless constructor leaves both null, and the
 * get-only Properties is set only by the other constructor.
 */
using System.Collections.Generic;
using Networking.Messages;

namespace Networking;

public class SessionObject
{
    public string Id { get; set; }
    public IDictionary<MessageParam, MessageParam> Properties { get; }

    public SessionObject()
    {
    }

    public SessionObject(string id, IDictionary<MessageParam, MessageParam> properties)
    {
        Id = id;
        Properties = properties;
    }
}
