/*
 * Shapes the reply to a behaviour initialization request as a two-level tree. The response holds
 * per-object results, and each of those holds per-behaviour results with success flags, integer
 * error codes and message parameters. Every constructor replaces the null! initializer with an
 * empty list, so a new instance has no null collection until a caller assigns one.
 */
using System.Collections.Generic;

namespace Networking.Messages;

public class InitializeBehavioursResponse : MessageResponse
{
    public enum ErrorType
    {
        NotInSession = 2,
    }

    public string Id { get; set; } = null!;
    public IEnumerable<InitializeObjectBehavioursResponseData> ObjectBehavioursData { get; set; } = null!;

    public InitializeBehavioursResponse() => ObjectBehavioursData = new List<InitializeObjectBehavioursResponseData>();
}

public class InitializeBehavioursResponseData
{
    public enum ErrorType
    {
        BehaviourNotRegistered = 1,
    }

    public bool Success { get; set; }
    /// <summary>
    /// This is an int, not the nested ErrorType enum, so comparing it with BehaviourNotRegistered
    /// needs (int)ErrorType.BehaviourNotRegistered, which is 1.
    /// </summary>
    public int ErrorCode { get; set; }
    public string? BehaviourId { get; set; }
    public int IntBehaviourId { get; set; }
    public IEnumerable<MessageParam> Messages { get; set; } = null!;

    public InitializeBehavioursResponseData() => Messages = new List<MessageParam>();
}

public class InitializeObjectBehavioursResponseData
{
    public enum ErrorType
    {
        SessionObjectNotFound = 1,
    }

    public bool Success { get; set; }
    public int ErrorCode { get; set; }
    public string? SessionObjectId { get; set; }
    public IEnumerable<InitializeBehavioursResponseData> BehavioursData { get; set; } = null!;
    
    public InitializeObjectBehavioursResponseData() => BehavioursData = new List<InitializeBehavioursResponseData>();
}
