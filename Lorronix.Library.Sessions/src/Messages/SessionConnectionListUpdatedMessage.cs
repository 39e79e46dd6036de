/*
 * Message reporting, for one client id, how many session connections are in use against the
 * allowed maximum; both counts are stored exactly as passed.
 */
using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Library.Sessions.Messages;

[ExcludeFromCodeCoverage]
public class SessionConnectionListUpdatedMessage
{
    public string ClientId { get; }
    public int CurrentConnections { get; }
    public int MaxConnections { get; }


    public SessionConnectionListUpdatedMessage(string clientId, int currentConnections, int maxConnections)
    {
        ClientId = clientId;
        CurrentConnections = currentConnections;
        MaxConnections = maxConnections;
    }
}
