/*
 * Creates a client connection wrapper for a given network connection.
 */
namespace Networking.Connection
{
    public interface IClientConnectionFactory
    {
        IClientConnection Create(INetworkConnection connection);
    }
}
