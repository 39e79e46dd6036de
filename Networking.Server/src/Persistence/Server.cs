/*
 * Root JSON record holding the sessions that are saved and loaded together.
 */
namespace Networking.Server.Persistence;

public class Server
{
    public Session[] Sessions { get; set; }
}
