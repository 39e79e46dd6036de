/*
 * Declares the session-level requests: create, join, leave and query a session, query its objects,
 * and apply batched property operations. Join and object queries may leave the nullable ClientId
 * unset. SessionPropertyOperationMessage has no constructor, so its Data stays null until a caller
 * assigns it.
 */
using System.Collections.Generic;

namespace Networking.Messages;

public class CreateSessionMessage : IMessage
{
    public string SessionId { get; set; } = null!;
}

public class JoinSessionMessage : IMessage
{
    public string SessionId { get; set; } = null!;
    public string? ClientId { get; set; }
}

public class LeaveSessionMessage : IMessage
{
    public string SessionId { get; set; } = null!;
}

public class QuerySessionMessage : IMessage
{
    public string SessionId { get; set; } = null!;
}

public class QuerySessionObjectsMessage : IMessage
{
    public string SessionId { get; set; } = null!;
    public string? ClientId { get; set; }
}

public class SessionPropertyOperationData
{
    public SessionPropertyOperation Operation { get; set; }
    public string PropertyKey { get; set; } = null!;
    public MessageParam? Value { get; set; }
}

public class SessionPropertyOperationMessage : IMessage
{
    public string Id { get; set; } = null!;
    public IEnumerable<SessionPropertyOperationData> Data { get; set; } = null!;
}
