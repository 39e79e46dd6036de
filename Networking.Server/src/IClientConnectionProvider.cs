/*
 * Maps a low-level network connection to its client connection object.
 */
using Networking.Connection;

namespace Networking.Server;

public interface IClientConnectionProvider
{
   IClientConnection Get(INetworkConnection networkConnection);
}
