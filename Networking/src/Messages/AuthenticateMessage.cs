/*
 * Carries a client id and encrypted password bytes, plus an empty authentication response.
 */
namespace Networking.Messages;

public class AuthenticateMessage : IMessage
{
    public string ClientId { get; set; } = null!;
    public byte[] EncryptedPassword { get; set; } = null!;
}

public class AuthenticationResponse : MessageResponse
{
}
