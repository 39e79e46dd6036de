/*
 * Defines batch requests over session objects: create, destroy, release authority and request
 * authority. Each message carries an Id and a collection of per-object entries, which its
 * constructor starts empty instead of null. Create entries hold a full SessionObject plus an
 * authority flag, while the other three carry only object ids or ids with a flag.
 */
using System.Collections.Generic;

namespace Networking.Messages;

public class CreateSessionObjectData
{
    public SessionObject SessionObject { get; set; } = null!;
    public bool RequestAuthority { get; set; }
}

public class CreateSessionObjectMessage : IMessage
{
    public string Id { get; set; } = null!;
    public IEnumerable<CreateSessionObjectData> CreateSessionObjectsData { get; set; } = null!;

    public CreateSessionObjectMessage() => CreateSessionObjectsData = new List<CreateSessionObjectData>();
}

public class DestroySessionObjectMessage : IMessage
{
    public string Id { get; set; } = null!;
    /// <summary>
    /// These are plain string ids; unlike creation, a destroy request carries no object data or
    /// flags.
    /// </summary>
    public IEnumerable<string> SessionObjectIds { get; set; } = null!;

    public DestroySessionObjectMessage() => SessionObjectIds = new List<string>();
}

public class LeaveSessionObjectAuthorityMessage : IMessage
{
    public string Id { get; set; } = null!;
    public IEnumerable<string> SessionObjectIds { get; set; } = null!;

    public LeaveSessionObjectAuthorityMessage() => SessionObjectIds = new List<string>();
}

public class RequestSessionObjectAuthorityData
{
    public string SessionObjectId { get; set; } = null!;
    public bool OnlyWhenAuthorityIsFree { get; set; }
}

public class RequestSessionObjectAuthorityMessage : IMessage
{
    public string Id { get; set; } = null!;
    public IEnumerable<RequestSessionObjectAuthorityData> RequestSessionObjectsAuthorityData { get; set; } = null!;

    public RequestSessionObjectAuthorityMessage() => RequestSessionObjectsAuthorityData = new List<RequestSessionObjectAuthorityData>();
}
