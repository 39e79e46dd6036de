/*
 * Grants a client in a session authority over the session objects it asks for. Each request entry
 * ends in one of three outcomes. The object may be missing. The object may have a connected owner
 * while the entry asked for authority only when it is free. Otherwise the requester becomes the
 * object's authorized client. Results go out as up to four separate responses that share the
 * request Id. Refusals and missing objects go only to the requester. Granted objects go to the
 * requester with Authority true and to every other member with Authority false.
 */
using System.Diagnostics.CodeAnalysis;
using Networking.Connection;
using Networking.Messages;
using Networking.Messages.Attributes;
using Networking.Messages.Senders;
using Networking.Server.Sessions;

namespace Networking.Server.MessageHandlers;

[DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.All)]
[RequiresSession]
internal sealed class RequestSessionObjectAuthorityMessageHandler : ServerMessageHandler<RequestSessionObjectAuthorityMessage>
{
    private readonly ISessionManager _sessionManager;

    public RequestSessionObjectAuthorityMessageHandler(IMessageProcessor messageProcessor,
        ISessionManager sessionManager)
        : base(messageProcessor)
    {
        _sessionManager = sessionManager;
    }

    public override void HandleValid(IClientConnection connection, RequestSessionObjectAuthorityMessage message)
    {
        ISession session = _sessionManager.GetSessionForClient(connection);
        // All four lists are filled in one pass, and each non-empty list becomes its own message,
        // so one request can produce several replies.
        List<SessionObjectAuthorityData> errorData = new();
        List<SessionObjectAuthorityData> accepted = new();
        List<SessionObjectAuthorityData> authorized = new();
        List<SessionObjectAuthorityData> objectsDoesNotExistsData = new();


        foreach (RequestSessionObjectAuthorityData requestSessionObjectAuthorityData in
                 message.RequestSessionObjectsAuthorityData)
        {
            if (!session.SessionObjects.TryGetValue(requestSessionObjectAuthorityData.SessionObjectId, out ServerSessionObject? serverSessionObject))
            {
                objectsDoesNotExistsData.Add(new SessionObjectAuthorityData
                {
                    SessionObjectId = requestSessionObjectAuthorityData.SessionObjectId,
                    Authority = false,
                    Success = false,
                    Owner = string.Empty,
                    ErrorCode = (int)SessionObjectAuthorityResponse.ErrorTypes.ObjectNotFound
                });
                continue;
            }

            // Authority counts as taken only when GetClientConnection returns a connection for the
            // current owner; an owner for which it returns null does not block. Without
            // OnlyWhenAuthorityIsFree, the requester takes over even from a connected owner.
            if (session.SessionClients.GetClientConnection(serverSessionObject.AuthorizedClientId) != null &&
                requestSessionObjectAuthorityData.OnlyWhenAuthorityIsFree)
            {
                errorData.Add(new SessionObjectAuthorityData
                {
                    SessionObjectId = requestSessionObjectAuthorityData.SessionObjectId,
                    Authority = false,
                    Owner = serverSessionObject.AuthorizedClientId,
                    Success = false,
                    ErrorCode = (int)SessionObjectAuthorityResponse.ErrorTypes.AuthorityIsAlreadySet
                });
                continue;
            }

            // Ownership changes at once, before any message is sent. If the requester already owns
            // the object, it is simply assigned to the same ID again.
            serverSessionObject.AuthorizedClientId = session.SessionClients.GetClientIdFor(connection);

            // Each granted object gets two entries. The accepted entry, with Authority false,
            // tells other members who owns the object now; the authorized entry, with Authority
            // true, tells the requester it holds authority.
            accepted.Add(new SessionObjectAuthorityData
            {
                SessionObjectId = requestSessionObjectAuthorityData.SessionObjectId,
                Authority = false,
                Owner = serverSessionObject.AuthorizedClientId,
                Success = true
            });

            authorized.Add(new SessionObjectAuthorityData
            {
                SessionObjectId = requestSessionObjectAuthorityData.SessionObjectId,
                Authority = true,
                Owner = serverSessionObject.AuthorizedClientId,
                Success = true
            });
        }

        // The send order is fixed: denials, the notice to others, the grant, then missing objects.
        // For example, X (free), Y (held by a connected client, free-only) and Z (missing) produce
        // a denial for Y, an Authority-false notice for X to the others, an Authority-true grant
        // for X to the requester, and an ObjectNotFound reply for Z.
        if (errorData.Count > 0)
        {
            SessionObjectAuthorityResponse denied = new()
            {
                Id = message.Id,
                Success = false,
                ErrorCode = (int)SessionObjectAuthorityResponse.ErrorTypes.AuthorityIsAlreadySet,
                SessionObjectsAuthorityData = errorData
            };
            SendResponseMessage(connection, denied);
        }

        if (accepted.Count > 0)
        {
            SessionObjectAuthorityResponse acceptedSessionObjects = new()
            {
                Id = message.Id,
                Success = true,
                SessionObjectsAuthorityData = accepted
            };

            // The requester is excluded because it receives the Authority-true version of the same
            // objects.
            session.SendMessageExcept(acceptedSessionObjects, [connection]);
        }

        if (authorized.Count > 0)
        {
            SessionObjectAuthorityResponse authorizedSessionObjects = new()
            {
                Id = message.Id,
                Success = true,
                SessionObjectsAuthorityData = authorized
            };

            SendResponseMessage(connection, authorizedSessionObjects);
        }

        if (objectsDoesNotExistsData.Count > 0)
        {
            SessionObjectAuthorityResponse doesNotExists = new()
            {
                Id = message.Id,
                Success = false,
                ErrorCode = (int)SessionObjectAuthorityResponse.ErrorTypes.ObjectNotFound,
                SessionObjectsAuthorityData = objectsDoesNotExistsData
            };
            SendResponseMessage(connection, doesNotExists);
        }
    }

    public override void HandleInvalid(IClientConnection connection, RequestSessionObjectAuthorityMessage message,
        ServerMessageHandlerStatus status)
    {
        // NotInSession gets a failed response that echoes the request Id; any other status throws.
        if (status == ServerMessageHandlerStatus.NotInSession)
        {
            SendResponseMessage(connection,
                new SessionObjectAuthorityResponse
                    { Id = message.Id, Success = false, ErrorCode = (int)SessionObjectAuthorityResponse.ErrorTypes.NotInSession }
            );
        }
        else
        {
            throw new NotSupportedException($"Status not handled: {status}");
        }
    }
}
