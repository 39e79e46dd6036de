/*
 * Abstracts creating IProgress<T> instances from a handler delegate for reported values.
 */
namespace Lorronix.Library.Core.Progress;

public interface IProgressFactory
{
    IProgress<T> Create<T>(Action<T> handler);
}
