/*
 * Creates a session for the given id string.
 */
namespace Networking.Server.Sessions;

public interface ISessionFactory
{
   ISession Create(string id);
}
