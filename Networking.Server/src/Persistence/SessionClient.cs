/*
 * Saved form of one session client, holding only its client id.
 */
namespace Networking.Server.Persistence;

public class SessionClient
{
    public string ClientId { get; set; }
}
