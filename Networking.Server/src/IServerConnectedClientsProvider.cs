/*
 * Exposes how many clients the server currently counts as connected.
 */
using Networking.Connection;

namespace Networking.Server;

public interface IServerConnectedClientsProvider
{
   int ConnectedCount { get; }
}
