/*
 * Base for resolvers that fetch an archive of native assemblies into memory and unpack it into a
 * fresh temporary directory. Subclasses write the archive into the given stream through GetFile.
 * Process then creates a uniquely named folder under the temp path, extracts the archive there and
 * records the folder in CurrentDirectoryPath. TryToClearDirectory later deletes that folder and
 * resets the path to null.
 */
using System.IO.Abstractions;

using Microsoft.Extensions.Logging;

using Lorronix.Library.File.Files;

namespace Lorronix.Library.Services.Scenes.NativeAssemblies;

public abstract class BaseScenesNativeAssembliesResolver : IScenesNativeAssembliesResolver
{
    protected readonly IFileService fileService;
    private readonly IFileSystem _fileSystem;
    protected readonly ILogger logger;

    public string CurrentDirectoryPath { get; private set; }

    protected BaseScenesNativeAssembliesResolver(IFileService fileService, IFileSystem fileSystem, ILogger logger)
    {
        this.fileService = fileService;
        _fileSystem = fileSystem;
        this.logger = logger;
    }

    protected abstract Task<bool> GetFile(Stream destination, CancellationToken cancellationToken);

    /// <summary>
    /// When GetFile returns false, nothing is created and CurrentDirectoryPath keeps its previous
    /// value.
    /// </summary>
    public async Task<bool> Process(CancellationToken cancellationToken)
    {
        await using Stream destination = new MemoryStream();

        if (!await GetFile(destination, cancellationToken))
        {
            return false;
        }

        CurrentDirectoryPath = _fileSystem.Path.Combine(_fileSystem.Path.GetTempPath(), Guid.NewGuid().ToString());
        _fileSystem.Directory.CreateDirectory(CurrentDirectoryPath);

        // After writing, the stream position sits at the end of the data, so it is rewound;
        // otherwise extraction would start past the archive.
        destination.Position = 0;
        fileService.ExtractToDirectory(destination, false, CurrentDirectoryPath, false);

        logger.LogInformation("Scene native assemblies extracted to: {CurrentDirectoryPath}", CurrentDirectoryPath);

        return true;
    }

    /// <summary>
    /// With no current directory, Exists returns false for null and only the reset runs. Only
    /// IOException is caught and logged, and the path is set to null even when deletion fails, so
    /// the same directory is not tried again.
    /// </summary>
    public void TryToClearDirectory()
    {
        if (_fileSystem.Directory.Exists(CurrentDirectoryPath))
        {
            try
            {
                _fileSystem.Directory.Delete(CurrentDirectoryPath, true);
            }
            catch (IOException ex)
            {
                logger.LogWarning(ex, "Could not delete scene native assemblies directory: {CurrentDirectoryPath}", CurrentDirectoryPath);
            }
        }

        CurrentDirectoryPath = null;
    }
}
