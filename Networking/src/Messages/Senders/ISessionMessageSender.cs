/*
 * Asynchronous session operations: create, join, query or leave a session, and query its objects.
 * Session properties can also be read, set or cleared by key. Each call returns a task of its own
 * response type, and setting properties is generic over the value type.
 */
namespace Networking.Messages.Senders
{
    public interface ISessionMessageSender
    {
        Task<CreateSessionResponse> CreateSession(string sessionId);
        Task<SessionPropertyOperationResponse> ClearSessionProperties(IEnumerable<string> propertyKeys);
        Task<SessionPropertyOperationResponse> GetSessionProperties(IEnumerable<string> propertyKeys);
        Task<SessionPropertyOperationResponse> SetSessionProperties<T>(IEnumerable<SetSessionPropertyData<T>> setPropertyData);
        Task<JoinSessionResponse> JoinSession(string sessionId, string clientId);
        Task<QuerySessionResponse> QuerySession(string sessionId);
        Task<LeaveSessionResponse> LeaveSession(string sessionId);
        Task<QuerySessionObjectsResponse> QuerySessionObjects(string sessionId, string clientId);
    }
}
