/*
 * Server handler for authenticate messages: a valid one is answered with an AuthenticationResponse
 * whose Success is true.
 */
using System.Diagnostics.CodeAnalysis;
using Networking.Connection;
using Networking.Messages;
using Networking.Messages.Senders;

namespace Networking.Server.MessageHandlers;

/// <summary>
/// Tells the trimmer to keep every member of this type for reflection-based access.
/// </summary>
[DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.All)]
internal sealed class AuthenticateMessageHandler : ServerMessageHandler<AuthenticateMessage>
{
    public AuthenticateMessageHandler(IMessageProcessor messageProcessor) : base(messageProcessor)
    {
    }

    /// <summary>
    /// Nothing in the message is read, so every valid call sends the same reply.
    /// </summary>
    public override void HandleValid(IClientConnection connection, AuthenticateMessage message)
    {
        SendResponseMessage(connection, new AuthenticationResponse
        {
            Success = true
        });
    }

    public override void HandleInvalid(IClientConnection connection, AuthenticateMessage message, ServerMessageHandlerStatus status)
    {
        throw new NotSupportedException();
    }
}
