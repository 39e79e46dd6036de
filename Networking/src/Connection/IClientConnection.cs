/*
 * A disposable wrapper that exposes a network connection and can close it plainly or with a
 * reason.
 */
namespace Networking.Connection
{
    public interface IClientConnection : IDisposable
    {
        INetworkConnection Connection { get; }

        void Close();
        void ForceClose(string reason);
    }
}
