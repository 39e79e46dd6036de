/*
 * Builds ClientConnection wrappers around network connections. It creates the logger once from the
 * factory and shares it with every connection it builds.
 */
using Microsoft.Extensions.Logging;

namespace Networking.Connection
{
    sealed internal class ClientConnectionFactory : IClientConnectionFactory
    {
        private readonly ILogger<ClientConnection> _loggerConnection;

        public ClientConnectionFactory(ILoggerFactory loggerFactory)
        {
            _loggerConnection = loggerFactory.CreateLogger<ClientConnection>();
        }

        public IClientConnection Create(INetworkConnection connection)
        {
            return new ClientConnection(connection, _loggerConnection);
        }
    }
}
