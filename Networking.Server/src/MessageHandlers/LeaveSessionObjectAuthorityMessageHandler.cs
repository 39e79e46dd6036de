/*
 * Lets a client in a session give up authority over a batch of session objects. Each requested
 * object must exist and be owned by the requester. Owned objects have their authorized client set
 * to an empty string. Missing objects yield failed ObjectNotFound entries, and objects owned by
 * another client yield NotCurrentOwner entries that name the current owner. The combined response,
 * whatever its outcome, is broadcast to every member of the session.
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
internal sealed class LeaveSessionObjectAuthorityMessageHandler : ServerMessageHandler<LeaveSessionObjectAuthorityMessage>
{
    private readonly ISessionManager _sessionManager;

    public LeaveSessionObjectAuthorityMessageHandler(IMessageProcessor messageProcessor,
        ISessionManager sessionManager)
        : base(messageProcessor)
    {
        _sessionManager = sessionManager;
    }

    public override void HandleValid(IClientConnection connection, LeaveSessionObjectAuthorityMessage message)
    {
        ISession session = _sessionManager.GetSessionForClient(connection);
        // The requester's client ID is resolved once and compared ordinally against each object's
        // owner in the loop.
        string clientId = session.SessionClients.GetClientIdFor(connection);
        // This list is the same instance the response exposes as SessionObjectsAuthorityData, so
        // entries added in the loop are part of the outgoing message.
        List<SessionObjectAuthorityData> list = new();
        SessionObjectAuthorityResponse sessionObjectAuthorityResponse = new()
        {
            Success = true,
            Id = message.Id,
            SessionObjectsAuthorityData = list
        };

        foreach (string sessionObjectId in message.SessionObjectIds)
        {
            if (!session.SessionObjects.TryGetValue(sessionObjectId, out ServerSessionObject? serverSessionObject))
            {
                list.Add(
                    new SessionObjectAuthorityData
                    {
                        Success = false,
                        ErrorCode = (int)SessionObjectAuthorityResponse.ErrorTypes.ObjectNotFound,
                        SessionObjectId = sessionObjectId,
                        Authority = false,
                        Owner = string.Empty
                    }
                );
                continue;
            }

            // A failure here leaves the object's owner untouched, and the entry reports who holds
            // it.
            if (!serverSessionObject.AuthorizedClientId.Equals(clientId, StringComparison.Ordinal))
            {
                list.Add(
                    new SessionObjectAuthorityData
                    {
                        Success = false,
                        ErrorCode = (int)SessionObjectAuthorityResponse.ErrorTypes.NotCurrentOwner,
                        SessionObjectId = sessionObjectId,
                        Authority = false,
                        Owner = serverSessionObject.AuthorizedClientId
                    }
                );
                continue;
            }

            // Clearing the owner leaves the object with no authorized client, so the success entry
            // reports Owner as an empty string.
            serverSessionObject.AuthorizedClientId = string.Empty;
            list.Add(new SessionObjectAuthorityData
            {
                Success = true,
                SessionObjectId = sessionObjectId,
                Authority = false,
                Owner = serverSessionObject.AuthorizedClientId
            });
        }

        // Success is true only if every entry succeeded, and also for an empty request.
        sessionObjectAuthorityResponse.Success =
            sessionObjectAuthorityResponse.SessionObjectsAuthorityData.All(d => d.Success);
        // ErrorCode sums the distinct codes, so two ObjectNotFound failures plus one
        // NotCurrentOwner contribute each code once, along with the default code of any successful
        // entries.
        sessionObjectAuthorityResponse.ErrorCode =
            sessionObjectAuthorityResponse.SessionObjectsAuthorityData.Select(d => d.ErrorCode).Distinct().Sum();

        // The response is broadcast even when nothing was released, so every member sees failed
        // entries as well.
        session.SendMessageToAll(sessionObjectAuthorityResponse);
    }

    public override void HandleInvalid(IClientConnection connection, LeaveSessionObjectAuthorityMessage message,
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
