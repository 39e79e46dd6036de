/*
 * Shortcuts for creating one session object. The first builds a SessionObject from an id and
 * properties, marks its persistence, and pairs it with the authority request. The second sends
 * that data as a one-element batch through CreateObjects.
 */
namespace Networking.Messages.Senders;

public static class ISessionObjectMessageSenderExtensions
{
    public static async Task<CreateSessionObjectResponse> CreateObject(this ISessionObjectMessageSender sender,
        string objectId, bool isPersistent, bool requestAuthority, IDictionary<MessageParam, MessageParam> properties)
    {
        var sessionObject = new SessionObject(objectId, properties);
        sessionObject.SetIsPersistent(isPersistent);
        return await sender.CreateObject(new CreateSessionObjectData
        {
            RequestAuthority = requestAuthority,
            SessionObject = sessionObject,
        });
    }

    public static async Task<CreateSessionObjectResponse> CreateObject(this ISessionObjectMessageSender sender,
        CreateSessionObjectData data)
    {
        return await sender.CreateObjects([data]);
    }
}
