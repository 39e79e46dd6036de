/*
 * Defines the batch replies for session object creation, destruction and authority changes. Each
 * response echoes an Id and holds one entry per object, and its constructor starts that collection
 * empty. Destroy and authority entries report success and an integer error code. Creation entries
 * report the current owner and whether authority was granted.
 */
using System.Collections.Generic;
using Networking.Serialization;

namespace Networking.Messages;

public class CreateSessionObjectResponse : MessageResponse
{
    /// <summary>
    /// This is not a flags enum, so its values (1 and 3) are compared by equality rather than
    /// combined.
    /// </summary>
    public enum ErrorType
    {
        ObjectIdAlreadyExists = 1,
        NotInSession = 3,
    }

    public string Id { get; set; } = null!;
    public IEnumerable<CreateSessionObjectResponseData> CreateSessionObjectsData { get; set; } = null!;
    public CreateSessionObjectResponse() => CreateSessionObjectsData = new List<CreateSessionObjectResponseData>();
}

public class CreateSessionObjectResponseData
{
    public bool Authority { get; set; }
    public string CurrentOwner { get; set; } = null!;
    public SessionObject SessionObject { get; set; } = null!;
}

public class DestroySessionObjectResponse : MessageResponse
{
    /// <summary>
    /// Flag values combine bitwise: ObjectDoesNotExist | Unauthorized is 3, and NotInSession is bit
    /// 3 (value 8). A combined code is therefore tested with a bitwise AND, not equality.
    /// </summary>
    [System.Flags]
    public enum ErrorTypes
    {
        None = 0,
        ObjectDoesNotExist = 1 << 0,
        Unauthorized = 1 << 1,
        NotInSession = 1 << 3,
    }

    public string Id { get; set; } = null!;
    public IEnumerable<DestroySessionObjectResponseData> DestroySessionObjectsData { get; set; } = null!;
    public DestroySessionObjectResponse() => DestroySessionObjectsData = new List<DestroySessionObjectResponseData>();
}

public class DestroySessionObjectResponseData
{
    public bool Success { get; set; }
    public int ErrorCode { get; set; }
    public string SessionObjectId { get; set; } = null!;
}

public class SessionObjectAuthorityResponse : MessageResponse
{
    /// <summary>
    /// Also flags: NotCurrentOwner | AuthorityIsAlreadySet is 2 | 16 = 18, and None (0) means no
    /// bit is set.
    /// </summary>
    [System.Flags]
    public enum ErrorTypes
    {
        None = 0,
        ObjectNotFound = 1 << 0,
        NotCurrentOwner = 1 << 1,
        NotInSession = 1 << 3,
        AuthorityIsAlreadySet = 1 << 4,
    }

    public string Id { get; set; } = null!;
    public IEnumerable<SessionObjectAuthorityData> SessionObjectsAuthorityData { get; set; } = null!;
    public SessionObjectAuthorityResponse() => SessionObjectsAuthorityData = new List<SessionObjectAuthorityData>();
}

public class SessionObjectAuthorityData
{
    public bool Success { get; set; }
    public int ErrorCode { get; set; }
    public string SessionObjectId { get; set; } = null!;
    public string Owner { get; set; } = null!;
    public bool Authority { get; set; }
}
