namespace Lorronix.Communication.Data;

/// <summary>The connection that a client opened or closed.</summary>
public class ClientConnectionData
{
    public string ConnectionId { get; set; } = string.Empty;
}
