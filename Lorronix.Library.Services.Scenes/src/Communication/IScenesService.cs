using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Lorronix.Library.Services.Scenes.Data;

namespace Lorronix.Library.Services.Scenes.Communication;

/// <summary>
/// Defines methods for retrieving and synchronizing scene data, including access to specific scenes and scene lists.
/// </summary>
/// <remarks>Implementations of this interface provide access to scene information and allow keeping scene data
/// up to date. All methods support cancellation via the provided <see cref="CancellationToken"/> parameter.</remarks>
public interface IScenesService
{
    /// <summary>
    /// Asynchronously retrieves the scene data for the lobby scene, if available.
    /// </summary>
    /// <param name="cancellationToken">A token to monitor for cancellation requests.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains the lobby scene data if
    /// available; otherwise, the result is null.</returns>
    Task<SceneData?> GetLobbyScene(CancellationToken cancellationToken);


    /// <summary>
    /// Asynchronously retrieves scene data for the specified scene identifier and version.
    /// </summary>
    /// <param name="identifier">The unique identifier of the scene to retrieve.</param>
    /// <param name="version">The specific version of the scene to retrieve.</param>
    /// <param name="cancellationToken">A token to monitor for cancellation requests.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains the scene data if found; otherwise,
    /// null.</returns>
    Task<SceneData?> GetScene(string identifier, string version, CancellationToken cancellationToken);

    /// <summary>
    /// Asynchronously retrieves a list of all scenes.
    /// </summary>
    /// <param name="cancellationToken">A token to monitor for cancellation requests.</param>
    /// <returns>A task containing a collection of SceneData representing the scenes.</returns>
    Task<IEnumerable<SceneData>> GetAllScenes(CancellationToken cancellationToken);

    /// <summary>
    /// Synchronizes scene data asynchronously.
    /// </summary>
    /// <param name="sceneIdentifiers">The identifiers of the scenes to synchronize.</param>
    /// <param name="cancellationToken">A token to monitor for cancellation requests.</param>
    /// <returns>A task that represents the asynchronous synchronization operation.</returns>
    Task Sync(IEnumerable<string> sceneIdentifiers, CancellationToken cancellationToken);
}
