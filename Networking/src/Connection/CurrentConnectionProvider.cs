/*
 * Holds the single current client connection. Writers set it through ICurrentConnectionSetter and
 * readers see it through ICurrentConnectionProvider; disposing the provider disposes the
 * connection and drops it.
 */
namespace Networking.Connection
{
    internal class CurrentConnectionProvider : ICurrentConnectionProvider, ICurrentConnectionSetter
    {
        public IClientConnection CurrentConnection { get; private set; }

        public void SetCurrentConnection(IClientConnection clientConnection)
        {
            CurrentConnection = clientConnection;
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
                if (CurrentConnection != null)
                {
                    // A wrapper whose Connection is already null, such as a disposed
                    // ClientConnection, is not disposed again; the reference is cleared either
                    // way.
                    if (CurrentConnection.Connection != null)
                    {
                        CurrentConnection.Dispose();
                    }

                    CurrentConnection = null;
                }
            }
        }

        #endregion
    }
}
