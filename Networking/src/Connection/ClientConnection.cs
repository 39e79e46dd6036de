/*
 * Wraps one INetworkConnection so the rest of the code can close it, log a warning with a reason
 * before a forced close, and release it through the standard dispose pattern, after which
 * Connection is null.
 */
using Microsoft.Extensions.Logging;

namespace Networking.Connection
{
    internal class ClientConnection : IClientConnection
    {
        private readonly ILogger _logger;
        public INetworkConnection Connection { get; private set; }

        public ClientConnection(INetworkConnection connection, ILogger<ClientConnection> logger)
        {
            Connection = connection;
            _logger = logger;
        }

        public void Close()
        {
            // The null-conditional call makes Close a no-op once Dispose has cleared Connection.
            Connection?.Close();
        }

        public void ForceClose(string reason)
        {
            _logger.LogWarning("Client Connection closed. Reason: {Reason}", reason);
            Close();
        }

        #region Dispose

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Close();
                Connection = null;
            }
        }

        #endregion
    }
}
