/*
 * Finds scene files under the scenes root that share an identifier, either grouped by identifier
 * and short version or filtered by one identifier. Both paths read all scene metadata, via the
 * metadata reader, from the root path the file service provides. ValidateDuplicatedScenes converts
 * the groups returned by CheckDuplicatedScenes, which also logs them, into a result. That result's
 * success flag is true only when no group exists.
 */
using System.Globalization;
using System.IO.Abstractions;
using System.Text;

using Microsoft.Extensions.Logging;

using Lorronix.Library.File.Scenes.Files;
using Lorronix.Library.Scenes.Metadata;
using Lorronix.Metadata.Scenes;

namespace Lorronix.Library.Services.Scenes.Validation;

internal sealed class ScenesValidationService : IScenesValidationService
{
    private readonly IFileSystem _fileSystem;
    private readonly IScenesFileService _scenesFileService;
    private readonly ISceneMetadataReaderService _sceneMetadataReaderService;
    private readonly ILogger<ScenesValidationService> _logger;

    public ScenesValidationService(IFileSystem fileSystem, IScenesFileService scenesFileService,
        ISceneMetadataReaderService sceneMetadataReaderService, ILogger<ScenesValidationService> logger)
    {
        _fileSystem = fileSystem;
        _scenesFileService = scenesFileService;
        _sceneMetadataReaderService = sceneMetadataReaderService;
        _logger = logger;
    }

    public DuplicatedScenesValidationResult ValidateDuplicatedScenes()
    {
        // An empty array comes back when there are no duplicates, so the loop is skipped and the
        // result has Success true and an empty group list.
        var result = CheckDuplicatedScenes();
        var duplicatedSceneGroups = new List<DuplicatedScenesValidationResult.DuplicatedSceneGroup>();

        if (result.Any())
        {
            foreach (var group in result)
            {
                var items = new List<DuplicatedScenesValidationResult.DuplicatedSceneItem>();
                foreach (var (filePath, metadata, _) in group)
                {
                    items.Add(new DuplicatedScenesValidationResult.DuplicatedSceneItem(filePath, metadata));
                }

                // The file with the earliest creation time is marked for removal; OrderBy is
                // stable, so ties keep the order from ReadAll. The matching item is found by
                // ordinal path comparison and is always present, because the items were built from
                // this same group.
                var sceneToRemove = group.OrderBy(s => s.fileInfo.CreationTimeUtc.Ticks).First();
                duplicatedSceneGroups.Add(new DuplicatedScenesValidationResult.DuplicatedSceneGroup(group.Key.identifier,
                    group.Key.shortVersion, items,
                    items.First(s => s.FilePath.Equals(sceneToRemove.filePath, StringComparison.Ordinal))));
            }
        }

        return new DuplicatedScenesValidationResult(!result.Any(), duplicatedSceneGroups);
    }

    private IGrouping<(string identifier, string shortVersion), (string filePath, SceneMetadata metadata, IFileInfo
        fileInfo)>[] CheckDuplicatedScenes()
    {
        var rootPath = _scenesFileService.GetRootPath(false);
        // ToArray creates each FileInfo once, so grouping and the later ordering reuse the same
        // objects. Only groups with more than one file are kept. For example, three files with
        // identifier A, where two share one short version and the third has another, give one
        // group of two.
        var duplicatedScenes = _sceneMetadataReaderService.ReadAll(rootPath)
            .Select(s => (filePath: s.Path, sceneMetadata: s.Metadata, fileInfo: _fileSystem.FileInfo.New(s.Path)))
            .ToArray()
            .GroupBy(s => (s.sceneMetadata.Identifier, s.sceneMetadata.GetLorronixShortVersion()))
            .Where(g => g.Count() > 1)
            .ToArray();

        if (duplicatedScenes.Length <= 0)
        {
            return [];
        }

        var sb = new StringBuilder();
        foreach (var sceneFilesGroup in duplicatedScenes)
        {
            // The key is the identifier and short version tuple, so both values appear in the log
            // line after the label.
            sb.Append("[Identifier = ").Append(sceneFilesGroup.Key).AppendLine("]");

            foreach (var sceneFile in sceneFilesGroup)
            {
                sb.AppendLine(CultureInfo.InvariantCulture,
                    $"[File path = {sceneFile.filePath}] [Creation time = {sceneFile.fileInfo.CreationTimeUtc}]");
            }

            var oldestScene = sceneFilesGroup.OrderBy(s => s.fileInfo.CreationTimeUtc.Ticks).First();
            sb.AppendLine().Append("The oldest scene that can be deleted: [File path = ").Append(oldestScene.filePath)
                .AppendLine("]");
        }

        _logger.LogWarning("The following duplicate scenes have been found:\n{SceneGroups}", sb.ToString());

        return duplicatedScenes;
    }

    /// <summary>
    /// Unlike the grouped check, entries with null metadata or an empty identifier are dropped
    /// first. Matching is an exact ordinal comparison, and every match is returned, including a
    /// single one.
    /// </summary>
    public IEnumerable<DuplicatedScenesValidationResult.DuplicatedSceneItem> FindDuplicated(string sceneIdentifier)
    {
        var rootPath = _scenesFileService.GetRootPath(false);
        var duplicatedScenes = _sceneMetadataReaderService.ReadAll(rootPath)
            .Where(s => !string.IsNullOrEmpty(s.Metadata?.Identifier))
            .ToArray()
            .Where(s =>
                !string.IsNullOrEmpty(s.Metadata.Identifier)
                && s.Metadata.Identifier.Equals(sceneIdentifier, StringComparison.Ordinal))
            .Select(s => new DuplicatedScenesValidationResult.DuplicatedSceneItem(s.Path, s.Metadata))
            .ToArray();

        return duplicatedScenes;
    }
}
