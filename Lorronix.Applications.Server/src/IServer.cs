/*
 * Contract for an async-disposable server that is built for a URL, then started and stopped.
 */
namespace Lorronix.Applications.Server;

public interface IServer : IAsyncDisposable
{
    void Build(string url);

    Task Start(CancellationToken cancellationToken);

    Task Stop(CancellationToken cancellationToken);
}
