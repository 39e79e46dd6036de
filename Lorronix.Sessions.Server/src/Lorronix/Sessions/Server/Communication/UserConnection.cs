/*
 * Immutable entry for one live connection: its id, its client and user ids, and the UTC time
 * ConnectionMap recorded when adding it.
 */
namespace Lorronix.Sessions.Server.Communication;

public class UserConnection
{
    public string ConnectionId { get; }

    public string ClientId { get; }

    public string UserId { get; }

    public DateTime Date { get; }

    public UserConnection(string connectionId, string clientId, string userId, DateTime date)
    {
        ConnectionId = connectionId;
        ClientId = clientId;
        UserId = userId;
        Date = date;
    }
}
