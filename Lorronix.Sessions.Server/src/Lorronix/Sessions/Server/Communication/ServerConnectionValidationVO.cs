namespace Lorronix.Sessions.Server.Communication;

/// <summary>
/// First message sent to a client on connect: its connection id and client id.
/// </summary>
public class ServerConnectionValidationVO
{
    public string ConnectionId { get; set; }
    public string? ClientIdName { get; set; }
}
