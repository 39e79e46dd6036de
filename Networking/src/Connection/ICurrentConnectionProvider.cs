/*
 * Separates read access to the current client connection from the right to replace it.
 */
namespace Networking.Connection
{
    public interface ICurrentConnectionProvider : IDisposable
    {
        IClientConnection CurrentConnection { get; }
    }

    public interface ICurrentConnectionSetter
    {
        void SetCurrentConnection(IClientConnection clientConnection);
    }
}
