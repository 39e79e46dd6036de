using System.Threading;
using System.Threading.Tasks;

namespace Lorronix.Library.Services.Scenes.NativeAssemblies;

/// <summary>
/// Defines the contract for resolving and processing native assemblies associated with installable scenes.
/// </summary>
/// <remarks>The interface exposes the current working directory, an asynchronous processing operation that
/// supports cancellation, and allows for clearing the directory.</remarks>
public interface IScenesNativeAssembliesResolver
{
    /// <summary>
    /// Gets the current working directory path.
    /// </summary>
    string CurrentDirectoryPath { get; }

    /// <summary>
    /// Processes installable scenes asynchronously and determines the update status.
    /// </summary>
    /// <param name="cancellationToken">A token to monitor for cancellation requests.</param>
    /// <returns>A task that eventually results in true if the scene is updated; otherwise, false.</returns>
    Task<bool> Process(CancellationToken cancellationToken);

    /// <summary>
    /// Attempts to clear the contents of the current directory without throwing on failure.
    /// </summary>
    void TryToClearDirectory();
}
