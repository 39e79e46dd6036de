/*
 * Handles a client's request to create a session under an ID the client supplies. When the session
 * manager has no session with that ID, the factory builds one, the manager registers it, and the
 * new session count and all session IDs are logged. Otherwise the request is refused with the
 * SessionAlreadyExists error code and an error is logged. In both cases a single
 * CreateSessionResponse goes back to the requesting connection only.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text;
using Microsoft.Extensions.Logging;
using Networking.Connection;
using Networking.Messages;
using Networking.Messages.Attributes;
using Networking.Messages.Senders;
using Networking.Server.Sessions;

namespace Networking.Server.MessageHandlers;

[DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.All)]
internal sealed class CreateSessionMessageHandler : ServerMessageHandler<CreateSessionMessage>
{
    private readonly ILogger _logger;
    private readonly ISessionFactory _sessionFactory;
    private readonly ISessionManager _sessionManager;

    public CreateSessionMessageHandler(ILogger<CreateSessionMessageHandler> logger,
        IMessageProcessor messageProcessor,
        ISessionFactory sessionFactory,
        ISessionManager sessionManager
    ) : base(messageProcessor)
    {
        _logger = logger;
        _sessionFactory = sessionFactory;
        _sessionManager = sessionManager;
    }

    public override void HandleValid(IClientConnection connection, CreateSessionMessage message)
    {
        // The result of this lookup picks the branch: null means the ID is free and a session may
        // be created under it.
        ISession? sessionWithSameID = _sessionManager.GetSessionById(message.SessionId);
        CreateSessionResponse response;

        if (sessionWithSameID is null)
        {
            ISession session = _sessionFactory.Create(message.SessionId);
            _sessionManager.AddSession(session);

            System.Text.StringBuilder messageBuilder = new StringBuilder();
            // The log text is read from the manager after AddSession, so it includes the new
            // session. For example, with sessions a and b present and c created, it reports count
            // 3 and ids a, b, c, in the order GetSessions yields them.
            messageBuilder.Append("Session count: ")
                .AppendLine(_sessionManager.GetSessions().Count().ToString(CultureInfo.InvariantCulture))
                .Append("Session ids: ")
                .AppendJoin(", ", _sessionManager.GetSessions().Select(s => s.SessionId).ToArray());

            _logger.LogInformation("{Message}", messageBuilder.ToString());

            response = new CreateSessionResponse { Success = true };
        }
        else
        {
            _logger.LogError(
                "Client tried to create already existing session: [ConnectionEndpoint = {ConnectionEndpoint}] [SessionId = {SessionId}]",
                connection.Connection.Endpoint, sessionWithSameID.SessionId
            );

            // The existing session is left unchanged; the client only receives a failed response
            // carrying the error code.
            response = new CreateSessionResponse { Success = false, ErrorCode = (int)CreateSessionResponse.ErrorType.SessionAlreadyExists };
        }

        SendResponseMessage(connection, response);
    }

    public override void HandleInvalid(IClientConnection connection, CreateSessionMessage message,
        ServerMessageHandlerStatus status)
    {
        // Every invalid status raises NotSupportedException. This class carries no RequiresSession
        // attribute and has no NotInSession reply.
        throw new NotSupportedException($"Status not handled: {status}");
    }
}
