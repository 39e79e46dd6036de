/*
 * Creates Progress<T> instances, which call the handler on the synchronization context captured
 * when Create runs.
 */
namespace Lorronix.Library.Core.Progress;

public class ProgressFactory : IProgressFactory
{
    public IProgress<T> Create<T>(Action<T> handler) => new Progress<T>(handler);
}
