/*
 * Base for scene services that turn stored scene files into SceneData records and clean up
 * duplicated scene files. Subclasses supply the scene list, the lobby scene's identifier and
 * version, and single-scene lookup. GetLobbyScene chains GetLobbySceneData into GetScene.
 * BuildSceneData reads metadata, the stored file path and its last write time through the shared
 * scenes file service and file system. BackupOldDuplicatedScenes keeps the newest file of each
 * duplicate group and hands the rest to the file service for deletion with its flag set to true.
 */
using System.IO.Abstractions;

using Lorronix.Library.File.Scenes.Files;
using Lorronix.Library.Services.Scenes.Data;
using Lorronix.Library.Services.Scenes.Validation;

namespace Lorronix.Library.Services.Scenes.Communication;

public abstract class BaseScenesService : IScenesService
{
    protected readonly IFileSystem fileSystem;
    protected readonly IScenesFileService _scenesFileService;

    protected BaseScenesService(IFileSystem fileSystem, IScenesFileService scenesFileService)
    {
        this.fileSystem = fileSystem;
        _scenesFileService = scenesFileService;
    }

    /// <summary>
    /// Returns null when either the identifier or the version from GetLobbySceneData is null or
    /// empty; GetScene runs only when both are present.
    /// </summary>
    public virtual async Task<SceneData> GetLobbyScene(CancellationToken cancellationToken)
    {
        var (identifier, version) = await GetLobbySceneData(cancellationToken);
        if (!string.IsNullOrEmpty(identifier) && !string.IsNullOrEmpty(version))
        {
            return await GetScene(identifier, version, cancellationToken);
        }

        return null;
    }

    /// <summary>
    /// The identifier list and the token are not read; the call only asks the file service to
    /// update its map and then completes synchronously.
    /// </summary>
    public Task Sync(IEnumerable<string> sceneIdentifiers, CancellationToken cancellationToken)
    {
        _scenesFileService.UpdateMap();
        return Task.CompletedTask;
    }

    protected SceneData BuildSceneData(string sceneIdentifier, string sceneVersion, bool isDefault,
        Func<string, string, string> filePathResolver, string thumbnailPath)
    {
        return InternalBuildSceneData(sceneIdentifier, sceneVersion, isDefault, filePathResolver, thumbnailPath);
    }

    /// <summary>
    /// The returned FilePath comes from the caller's resolver, while the timestamp is read from the
    /// file service's path for the same identifier and version, so these two paths need not be the
    /// same.
    /// </summary>
    private SceneData InternalBuildSceneData(string sceneIdentifier, string sceneVersion, bool isDefault,
        Func<string, string, string> filePathResolver, string thumbnailPath)
    {
        var metadata = _scenesFileService.GetMetadata(sceneIdentifier, sceneVersion);
        var completeFilePath = _scenesFileService.GetFilePath(sceneIdentifier, sceneVersion, false);

        // A thumbnail path passed in by the caller wins. Otherwise a thumbnail name from the
        // metadata is combined with the scene's directory. If both are empty, the value passed in
        // is kept as it is.
        if (string.IsNullOrEmpty(thumbnailPath) && !string.IsNullOrEmpty(metadata.Thumbnail))
        {
            var directoryPath = _scenesFileService.GetDirectoryPath(sceneIdentifier, sceneVersion, false);
            thumbnailPath = fileSystem.Path.Combine(directoryPath, metadata.Thumbnail);
        }

        // Timestamp stores the UTC last write time as raw ticks cast to ulong; DateTime ticks are
        // never negative, so the cast keeps the value.
        return new SceneData
        {
            Metadata = metadata, FilePath = filePathResolver(sceneIdentifier, sceneVersion), IsDefault = isDefault,
            ThumbnailPath = thumbnailPath, Timestamp = (ulong)fileSystem.File.GetLastWriteTimeUtc(completeFilePath)
                .Ticks
        };
    }

    /// <summary>
    /// Within each group, files are ranked by last write time with the newest first, and Skip(1)
    /// keeps the newest. For example, files written at 10:00, 11:00 and 12:00 keep the 12:00 one
    /// and back up the other two. Items with empty paths are ignored, so a group with only one
    /// usable path backs up nothing.
    /// </summary>
    protected IEnumerable<string> BackupOldDuplicatedScenes(
        IEnumerable<DuplicatedScenesValidationResult.DuplicatedSceneGroup> duplicatedSceneGroups)
    {
        var allScenesToBackup = new List<(string sceneFilePath, Lorronix.Metadata.Scenes.SceneMetadata sceneMetadata)>();

        foreach (var duplicatedSceneGroup in duplicatedSceneGroups)
        {
            var scenesToBackup = new Dictionary<(string sceneFilePath, Lorronix.Metadata.Scenes.SceneMetadata
                    sceneMetadata),
                DateTime>();
            foreach (var item in duplicatedSceneGroup.Scenes)
            {
                var completeFilePath = item.FilePath;
                if (!string.IsNullOrEmpty(completeFilePath))
                {
                    var lastWriteTimeUtc = fileSystem.File.GetLastWriteTimeUtc(completeFilePath);
                    // Dictionary.Add throws if a group repeats a path and metadata key equal to
                    // one already added.
                    scenesToBackup.Add((completeFilePath, item.SceneMetadata), lastWriteTimeUtc);
                }
            }

            allScenesToBackup.AddRange(scenesToBackup.OrderByDescending(s => s.Value).Skip(1).Select(s => s.Key));
        }

        // Deletion starts only after every group has been ranked.
        foreach (var (sceneFilePath, _) in allScenesToBackup)
        {
            _scenesFileService.DeleteFileAtPath(sceneFilePath, true);
        }

        // Returns the paths handed to deletion, in group order, as an array.
        return allScenesToBackup.Select(s => s.sceneFilePath).ToArray();
    }

    public abstract Task<IEnumerable<SceneData>> GetAllScenes(CancellationToken cancellationToken);

    /// <summary>
    /// An empty or null identifier or version here makes GetLobbyScene return null.
    /// </summary>
    protected abstract Task<(string identifier, string version)> GetLobbySceneData(CancellationToken cancellationToken);

    public abstract Task<SceneData> GetScene(string identifier, string version, CancellationToken cancellationToken);
}
