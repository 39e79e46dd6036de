/*
 * Implements session requests on the base class's request/reply helper. Create, join, query, leave
 * and object-query requests each await the first reply of their response type, so one reply of
 * that type completes every such request pending at that moment. Property queries, sets and
 * deletes are batched into one SessionPropertyOperationMessage tagged with a fresh GUID. They
 * complete only on a reply carrying that id, so concurrent property calls are kept apart.
 */
using Networking.Connection;
using Networking.Serialization;

namespace Networking.Messages.Senders;

internal sealed class SessionMessageSender : BaseMessageSender, ISessionMessageSender
{
    public SessionMessageSender(ICurrentConnectionProvider currentConnectionProvider,
        IMessageProcessor
            messageProcessor, IMessageSerializationProvider messageSerializationProvider) : base(
        currentConnectionProvider, messageProcessor, messageSerializationProvider)
    {
    }

    public async Task<CreateSessionResponse> CreateSession(string sessionId)
    {
        var tcs = new TaskCompletionSource<CreateSessionResponse>();
        SetCallbacks(tcs);

        SendMessage(new CreateSessionMessage() { SessionId = sessionId });

        return await tcs.Task;
    }

    private async Task<SessionPropertyOperationResponse> SendSessionPropertyMessage(
        List<SessionPropertyOperationData> data)
    {
        // A new GUID string per call gives each property request its own correlation id.
        var message = new SessionPropertyOperationMessage { Id = Guid.NewGuid().ToString(), Data = data };
        var tcs = new TaskCompletionSource<SessionPropertyOperationResponse>();
        // Ordinal comparison of the reply's Id against this request's Id ignores replies to other
        // property requests.
        SetCallbacks(tcs,
            typedMessage => typedMessage.Id.Equals(message.Id, StringComparison.Ordinal));

        SendMessage(message);

        return await tcs.Task;
    }

    public async Task<SessionPropertyOperationResponse> GetSessionProperties(IEnumerable<string> propertyKeys)
    {
        // An empty key sequence still sends a message, with an empty operation list.
        var operations = new List<SessionPropertyOperationData>();

        foreach (var propertyKey in propertyKeys)
        {
            operations.Add(new SessionPropertyOperationData
            {
                Operation = SessionPropertyOperation.Query, PropertyKey = propertyKey
            });
        }

        return await SendSessionPropertyMessage(operations);
    }

    public async Task<SessionPropertyOperationResponse> SetSessionProperties<T>(
        IEnumerable<SetSessionPropertyData<T>> setPropertyData)
    {
        // Each value is wrapped in MessageParam<T>, and ToList materializes the sequence once
        // before sending.
        var setData = setPropertyData.Select(propertyData => new SessionPropertyOperationData
        {
            Operation = SessionPropertyOperation.SetValue,
            PropertyKey = propertyData.PropertyKey,
            Value = new MessageParam<T> { Value = propertyData.Value },
        }).ToList();

        return await SendSessionPropertyMessage(setData);
    }

    /// <summary>
    /// Builds one Delete operation per key, then sends them together as a single batch.
    /// </summary>
    public async Task<SessionPropertyOperationResponse> ClearSessionProperties(IEnumerable<string> propertyKeys)
    {
        var operations = new List<SessionPropertyOperationData>();

        foreach (var propertyKey in propertyKeys)
        {
            operations.Add(new SessionPropertyOperationData
            {
                Operation = SessionPropertyOperation.Delete,
                PropertyKey = propertyKey,
            });
        }

        return await SendSessionPropertyMessage(operations);
    }

    public async Task<JoinSessionResponse> JoinSession(string sessionId, string clientId)
    {
        var tcs = new TaskCompletionSource<JoinSessionResponse>();
        SetCallbacks(tcs);

        SendMessage(new JoinSessionMessage { ClientId = clientId, SessionId = sessionId });

        return await tcs.Task;
    }

    public async Task<QuerySessionResponse> QuerySession(string sessionId)
    {
        var tcs = new TaskCompletionSource<QuerySessionResponse>();
        SetCallbacks(tcs);

        SendMessage(new QuerySessionMessage { SessionId = sessionId });

        return await tcs.Task;
    }

    public async Task<LeaveSessionResponse> LeaveSession(string sessionId)
    {
        var tcs = new TaskCompletionSource<LeaveSessionResponse>();
        SetCallbacks(tcs);

        SendMessage(new LeaveSessionMessage { SessionId = sessionId });

        return await tcs.Task;
    }

    public async Task<QuerySessionObjectsResponse> QuerySessionObjects(string sessionId, string clientId)
    {
        var tcs = new TaskCompletionSource<QuerySessionObjectsResponse>();
        SetCallbacks(tcs);

        SendMessage(new QuerySessionObjectsMessage { SessionId = sessionId, ClientId = clientId });

        return await tcs.Task;
    }
}
