/*
 * Builds one zip archive holding the native assemblies taken from a set of stored scene files.
 * GetZipFile first resolves every identifier and version to a file path. It then opens the
 * destination as a new archive and copies into it each file entry of each scene archive whose full
 * name starts with assembliesNative.
 */
using System.IO.Compression;

using Lorronix.Library.File.Scenes.Files;

namespace Lorronix.Library.Services.Scenes.NativeAssemblies;

internal sealed class ScenesNativeAssembliesProcessor : IScenesNativeAssembliesProcessor
{
    private readonly IScenesFileService _scenesFileService;

    public ScenesNativeAssembliesProcessor(IScenesFileService scenesFileService)
    {
        _scenesFileService = scenesFileService;
    }

    public async Task GetZipFile(IEnumerable<(string identifier, string version)> scenes, Stream destination,
        CancellationToken cancellationToken)
    {
        var filePaths = new List<string>();
        foreach (var (identifier, version) in scenes)
        {
            var filePath = _scenesFileService.GetFilePath(identifier, version, false);
            filePaths.Add(filePath);
        }

        // Setting leaveOpen to true keeps the destination usable after the archive is disposed.
        // Disposal writes the central directory, so the stream holds a complete zip only after
        // this method returns.
        await using var archive = new ZipArchive(destination, ZipArchiveMode.Create, true);

        foreach (var filePath in filePaths)
        {
            await AddSceneNativeAssemblies(filePath, archive);
        }
    }

    private static async Task AddSceneNativeAssemblies(string sceneFilePath, ZipArchive destinationZipArchive)
    {
        await using var sourceZipArchive = await ZipFile.OpenReadAsync(sceneFilePath);
        // Entries with an empty Name are directory entries and are skipped. Copied entries keep
        // only their bare name, so folder structure is lost, and two scenes with the same file
        // name produce duplicate entries rather than one replacing the other.
        foreach (var sourceNativeAssemblyZipArchiveEntry in sourceZipArchive.Entries.Where(e =>
                     !string.IsNullOrEmpty(e.Name) && e.FullName.StartsWith("assembliesNative", StringComparison.Ordinal))
                     .ToArray())
        {
            var destinationNativeAssemblyZipArchiveEntry = destinationZipArchive.CreateEntry(
                sourceNativeAssemblyZipArchiveEntry.Name);

            await using var sourceNativeAssemblyStream = await sourceNativeAssemblyZipArchiveEntry.OpenAsync();

            await using var destinationNativeAssemblyStream =
                await destinationNativeAssemblyZipArchiveEntry.OpenAsync();
            await sourceNativeAssemblyStream.CopyToAsync(destinationNativeAssemblyStream);
        }
    }
}
