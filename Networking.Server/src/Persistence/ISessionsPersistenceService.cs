/*
 * Contract for asynchronously reading sessions from a stream and writing them back.
 */
using Networking.Server.Sessions;

namespace Networking.Server.Persistence;

public interface ISessionsPersistenceService
{
   Task<IEnumerable<ISession>> Load(Stream stream);
   Task Save(IEnumerable<ISession> sessions, Stream stream);
}
