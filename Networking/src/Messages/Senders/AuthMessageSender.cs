/*
 * Sends one authentication request over the current connection. It awaits the first incoming
 * message that deserializes to AuthenticationResponse; a connection error before that faults the
 * task.
 */
using Networking.Connection;
using Networking.Messages.Senders;
using Networking.Serialization;

namespace Networking.Messages.Senders;

public class AuthMessageSender : BaseMessageSender
{
    public AuthMessageSender(ICurrentConnectionProvider currentConnectionProvider, IMessageProcessor messageProcessor, IMessageSerializationProvider messageSerializationProvider) : base(currentConnectionProvider, messageProcessor, messageSerializationProvider)
    {
    }

    public async Task<AuthenticationResponse> Authenticate(string clientId, byte[] encryptedPassword)
    {
        var tcs = new TaskCompletionSource<AuthenticationResponse>();
        // Callbacks are attached before sending so a reply that arrives immediately is not missed.
        SetCallbacks(tcs);

        SendMessage(new AuthenticateMessage
        {
            ClientId = clientId,
            EncryptedPassword = encryptedPassword
        });

        return await tcs.Task;
    }
}
