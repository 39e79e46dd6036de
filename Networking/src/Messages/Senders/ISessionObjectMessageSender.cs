/*
 * Asynchronous operations on session objects: create them from data, destroy them by id, request
 * authority with per-object data, or give up authority by id. Both authority calls share one
 * response type.
 */
using Networking.Messages.Senders;
using Networking.Serialization;

namespace Networking.Messages.Senders
{
    public interface ISessionObjectMessageSender
    {
        Task<CreateSessionObjectResponse> CreateObjects(IEnumerable<CreateSessionObjectData> data);
        Task<DestroySessionObjectResponse> DestroyObjects(IEnumerable<string> objectIds);
        Task<SessionObjectAuthorityResponse> LeaveObjectsAuthority(IEnumerable<string> objectIds);
        Task<SessionObjectAuthorityResponse> RequestObjectsAuthority(IEnumerable<RequestSessionObjectAuthorityData> requestSessionObjectsAuthorityData);
    }
}
