/*
 * Message reporting, for one client id, the organization's current connection count against its
 * maximum, in the same shape as the per-session connection message.
 */
using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Library.Sessions.Messages;

[ExcludeFromCodeCoverage]
public class SessionOrganizationConnectionListUpdatedMessage
{
    public string ClientId { get; }
    public int CurrentConnections { get; }
    public int MaxConnections { get; }


    public SessionOrganizationConnectionListUpdatedMessage(string clientId, int currentConnections, int maxConnections)
    {
        ClientId = clientId;
        CurrentConnections = currentConnections;
        MaxConnections = maxConnections;
    }
}
