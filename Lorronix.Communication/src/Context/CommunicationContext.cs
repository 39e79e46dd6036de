namespace Lorronix.Communication.Context;

/// <summary>What the current connection to the server has established: its address and the bearer token.</summary>
public class CommunicationContext
{
    public string? ServerHostName { get; set; }

    public string? Token { get; set; }
}
