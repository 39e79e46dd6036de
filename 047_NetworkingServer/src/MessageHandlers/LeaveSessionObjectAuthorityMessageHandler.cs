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
        string clientId = session.SessionClients.GetClientIdFor(connection);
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
                        ErrorCode = 1,
                        SessionObjectId = sessionObjectId,
                        Authority = false,
                        Owner = string.Empty
                    }
                );
                continue;
            }

            ServerSessionObject sessionObject = serverSessionObject;

            if (!sessionObject.AuthorizedClientId.Equals(clientId, StringComparison.Ordinal))
            {
                list.Add(
                    new SessionObjectAuthorityData
                    {
                        Success = false,
                        ErrorCode = 2,
                        SessionObjectId = sessionObjectId,
                        Authority = false,
                        Owner = sessionObject.AuthorizedClientId
                    }
                );
                continue;
            }

            sessionObject.AuthorizedClientId = string.Empty;
            list.Add(new SessionObjectAuthorityData
            {
                Success = true,
                SessionObjectId = sessionObjectId,
                Authority = false,
                Owner = sessionObject.AuthorizedClientId
            });
        }

        sessionObjectAuthorityResponse.Success =
            sessionObjectAuthorityResponse.SessionObjectsAuthorityData.All(d => d.Success);
        sessionObjectAuthorityResponse.ErrorCode =
            sessionObjectAuthorityResponse.SessionObjectsAuthorityData.Select(d => d.ErrorCode).Distinct().Sum();

        session.SendMessageToAll(sessionObjectAuthorityResponse);
    }

    public override void HandleInvalid(IClientConnection connection, LeaveSessionObjectAuthorityMessage message,
        ServerMessageHandlerStatus status)
    {
        if (status == ServerMessageHandlerStatus.NotInSession)
        {
            SendResponseMessage(connection,
                new SessionObjectAuthorityResponse
                    { Id = message.Id, Success = false, ErrorCode = 8 }
            );
        }
        else
        {
            throw new NotSupportedException($"Status not handled: {status}");
        }
    }
}
