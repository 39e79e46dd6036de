/*
 * Deletes a batch of session objects for a client that belongs to a session. Each requested ID is
 * checked in turn. A missing object, or one whose authorized client is not the requester, produces
 * a failed entry; any other object is removed from the session and recorded as a success. The
 * entries are folded into one response whose Success and ErrorCode sum up the batch. If anything
 * was destroyed, the response is broadcast to the whole session; otherwise it goes back to the
 * sender alone.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Networking.Connection;
using Networking.Messages;
using Networking.Messages.Attributes;
using Networking.Messages.Senders;
using Networking.Server.Sessions;

namespace Networking.Server.MessageHandlers;

[DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.All)]
[RequiresSession]
internal sealed class DestroySessionObjectMessageHandler : ServerMessageHandler<DestroySessionObjectMessage>
{
    private readonly ISessionManager _sessionManager;

    public DestroySessionObjectMessageHandler(IMessageProcessor messageProcessor, ISessionManager sessionManager)
        : base(messageProcessor)
    {
        _sessionManager = sessionManager;
    }

    public override void HandleValid(IClientConnection connection, DestroySessionObjectMessage message)
    {
        // This list is the same instance the response exposes as DestroySessionObjectsData, so
        // entries the helpers add become part of the outgoing message.
        List<DestroySessionObjectResponseData> sessionObjects = new();
        DestroySessionObjectResponse destroySessionObjectResponse = new()
        {
            Success = true,
            Id = message.Id,
            DestroySessionObjectsData = sessionObjects
        };

        // The handler relies on the connection already belonging to a session; a client that is
        // not in one is answered in HandleInvalid.
        ISession session = _sessionManager.GetSessionForClient(connection);
        foreach (string sessionObjectId in message.SessionObjectIds)
        {
            ServerSessionObject? serverSessionObject = session.GetSessionObject(sessionObjectId);
            if (serverSessionObject is null)
            {
                ProcessObjectDoesNotExist(sessionObjects, sessionObjectId);
            }
            else
            {
                ProcessObjectExists(connection, sessionObjects, session, sessionObjectId, serverSessionObject);
            }
        }

        // All over an empty list is true, so a request with no IDs reports Success true.
        destroySessionObjectResponse.Success = destroySessionObjectResponse.DestroySessionObjectsData.All(d => d.Success);
        // ErrorCode is the sum of the distinct codes across all entries, so repeated failures
        // count once. For example, two Unauthorized entries and one ObjectDoesNotExist entry add
        // Unauthorized once, ObjectDoesNotExist once, and the default code that successful entries
        // carry.
        destroySessionObjectResponse.ErrorCode =
            destroySessionObjectResponse.DestroySessionObjectsData.Select(d => d.ErrorCode).Distinct().Sum();

        // At least one removal means every member, the sender included, must learn of it. A batch
        // with no successes, including an empty one, is answered to the sender only.
        if (destroySessionObjectResponse.DestroySessionObjectsData.Any(d => d.Success))
        {
            session.SendMessageToAll(destroySessionObjectResponse);
        }
        else
        {
            SendResponseMessage(connection, destroySessionObjectResponse);
        }
    }

    private static void ProcessObjectExists(
        IClientConnection connection,
        List<DestroySessionObjectResponseData> sessionObjects,
        ISession session,
        string sessionObjectId,
        ServerSessionObject serverSessionObject
    )
    {
        // Only the client recorded as the object's authorized client may destroy it. The
        // comparison is ordinal, so IDs that differ only in case do not match.
        if (!session.SessionClients.GetClientIdFor(connection).Equals(
                serverSessionObject.AuthorizedClientId, StringComparison.Ordinal
            ))
        {
            sessionObjects.Add(new DestroySessionObjectResponseData
            {
                SessionObjectId = sessionObjectId,
                ErrorCode = (int)DestroySessionObjectResponse.ErrorTypes.Unauthorized,
                Success = false
            });
        }
        else
        {
            // The object is removed before its success entry is recorded; objects that fail the
            // check stay in the session.
            session.RemoveSessionObject(sessionObjectId);
            sessionObjects.Add(
                new DestroySessionObjectResponseData { SessionObjectId = sessionObjectId, Success = true }
            );
        }
    }

    private static void ProcessObjectDoesNotExist(List<DestroySessionObjectResponseData> sessionObjects,
        string sessionObjectId)
    {
        sessionObjects.Add(new DestroySessionObjectResponseData
        {
            SessionObjectId = sessionObjectId,
            ErrorCode = (int)DestroySessionObjectResponse.ErrorTypes.ObjectDoesNotExist,
            Success = false
        });
    }

    public override void HandleInvalid(IClientConnection connection, DestroySessionObjectMessage message,
        ServerMessageHandlerStatus status)
    {
        // NotInSession gets a failed response that echoes the request Id; any other status throws.
        if (status == ServerMessageHandlerStatus.NotInSession)
        {
            SendResponseMessage(connection,
                new DestroySessionObjectResponse { Id = message.Id, Success = false, ErrorCode = (int)DestroySessionObjectResponse.ErrorTypes.NotInSession }
            );
        }
        else
        {
            throw new NotSupportedException($"Status not handled: {status}");
        }
    }
}
