/*
 * Declares the replies to session requests; each extends MessageResponse with an error code enum
 * and the data its request returns. Join returns the session's clients and properties. Property
 * operations return one result per operation, and a helper extracts the first result. Most
 * collection properties are started empty by constructors, but SessionPropertyOperationResponse
 * has none, so its Data is null until assigned.
 */
using System.Collections.Generic;
using System.Linq;

namespace Networking.Messages;

public class CreateSessionResponse : MessageResponse
{
    public enum ErrorType
    {
        SessionAlreadyExists = 1,
    }
}

public class JoinSessionResponse : MessageResponse
{
    public enum ErrorType
    {
        SessionDoesNotExist = 1,
        AlreadyInSession = 2,
    }

    public class SessionClient
    {
        public bool IsNew { get; set; }
        public bool IsSelf { get; set; }
        /// <summary>
        /// Defaults to an empty string rather than null, unlike the null! initializers elsewhere in
        /// these files.
        /// </summary>
        public string ClientId { get; set; } = string.Empty;
    }

    public IEnumerable<SessionClient> Clients { get; set; } = null!;
    public IReadOnlyDictionary<string, MessageParam> SessionProperties { get; set; } = null!;

    public JoinSessionResponse()
    {
        Clients = new List<SessionClient>();
        // Ordinal comparison makes property keys case-sensitive, so "Score" and "score" are
        // separate entries.
        SessionProperties = new Dictionary<string, MessageParam>(System.StringComparer.Ordinal);
    }
}

public class LeaveSessionResponse : MessageResponse
{
    public enum ErrorType
    {
        SessionDoesNotExist = 1,
        NotInSession = 3,
    }

    public string ClientId { get; set; } = string.Empty;
}

public class QuerySessionObjectsResponse : MessageResponse
{
    public enum ErrorType
    {
        SessionDoesNotExist = 1,
    }

    public IEnumerable<string> BehaviourIds { get; set; } = null!;
    public QuerySessionObjectsResponse() => BehaviourIds = new List<string>();
}

public class QuerySessionResponse : MessageResponse
{
    public string SessionId { get; set; } = null!;
    public bool Exists { get; set; }
}

public class SessionPropertyOperationResponse : MessageResponse
{
    public enum ErrorType
    {
        NotInSession = 2,
    }

    public string Id { get; set; } = null!;
    public string SenderClientId { get; set; } = null!;
    public IEnumerable<SessionPropertyOperationResponseData> Data { get; set; } = null!;
}

public class SessionPropertyOperationResponseData
{
    public enum ErrorType
    {
        KeyDoesNotExist = 1,
    }

    public bool Success { get; set; }
    public int ErrorCode { get; set; }
    public SessionPropertyOperation Operation { get; set; }
    public string PropertyKey { get; set; } = null!;
    public MessageParam? Value { get; set; }
}

public static class SessionPropertyOperationResponseExtensions
{
    public static SessionPropertyOperationResponseData GetSingleResponseData(this SessionPropertyOperationResponse response)
    {
        // ToArray copies the whole sequence before the first element is taken. An empty Data
        // throws IndexOutOfRangeException and a null Data throws ArgumentNullException, so callers
        // need at least one result.
        return response.Data.ToArray()[0];
    }
}
