/*
 * Produces new network connections on demand and takes no arguments.
 */
namespace Networking.Connection
{
    public interface INetworkConnectionFactory
    {
        INetworkConnection Create();
    }
}
