/*
 * Manages the local cache copy of an application: it compares the server timestamp with the cached
 * one, downloads the compressed file into the cache, and extracts it into a sibling directory
 * named after the file without its extension. HasToUpdate has to run first for each identifier,
 * because it registers the metadata that Download and GetAbsolutePath later resolve through the
 * map. The usual order is HasToUpdate, then Download, which writes the file and its timestamp,
 * then Extract on the path that Download returns.
 */
using System.IO.Abstractions;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Lorronix.Library.Cache;
using Lorronix.Library.File.Files;
using Lorronix.Metadata.Applications;
using Lorronix.Monitor.Library.Communication;

namespace Lorronix.Monitor.Library.Applications;

/// <inheritdoc cref="IApplicationResolver" />
internal sealed class ApplicationResolver : IApplicationResolver
{
    private readonly IApplicationMap _applicationMap;
    private readonly ICacheService _cacheService;
    private readonly IFileDownloader _fileDownloader;
    private readonly IFileService _fileService;
    private readonly IFileSystem _fileSystem;
    private readonly ILogger<ApplicationResolver> _logger;
    private readonly IServiceProvider _serviceProvider;

    public ApplicationResolver(IApplicationMap applicationMap, ICacheService cacheService,
        IFileDownloader fileDownloader, IFileService fileService, IFileSystem fileSystem,
        ILogger<ApplicationResolver> logger, IServiceProvider serviceProvider)
    {
        _applicationMap = applicationMap;
        _cacheService = cacheService;
        _fileDownloader = fileDownloader;
        _fileService = fileService;
        _fileSystem = fileSystem;
        _logger = logger;
        _serviceProvider = serviceProvider;
    }

    public async Task<(bool, string, ulong, string)> HasToUpdate(string identifier, CancellationToken cancellationToken)
    {
        try
        {
            // The client is resolved from the service provider on every call instead of being
            // injected through the constructor.
            var response = await _serviceProvider.GetRequiredService<IApplicationsClient>()
                .GetApplicationAsync(identifier, cancellationToken);

            // Registered before any other step, so the metadata is available in the map even when
            // no update follows.
            _applicationMap.Register(identifier, response.Metadata);

            var filePath = response.FilePath;
            var serverTimestamp = response.Timestamp;
            var executableFilename = response.Metadata.EntryPoint;
            // The server file's extension, dot included, is appended to the metadata name: for
            // example, name "app" and file path ".../app.zip" give "app.zip".
            var applicationFilename = $"{response.Metadata.GetFileSystemName()}{_fileSystem.Path.GetExtension(filePath)}";

            var applicationFile = new ApplicationFile(_fileSystem, applicationFilename);

            bool hasToUpdate;

            var path = _cacheService.GetAbsolutePath(applicationFile);
            // The extracted directory is the cached path without its extension: for example,
            // ".../applications/app.zip" becomes ".../applications/app".
            var applicationDirectoryPath = _fileSystem.Path.Combine(_fileSystem.Path.GetDirectoryName(path),
                _fileSystem.Path.GetFileNameWithoutExtension(path));

            // Only the extracted directory decides whether the application exists; a compressed
            // file without that directory still counts as missing.
            if (_fileSystem.Directory.Exists(applicationDirectoryPath))
            {
                var localTimestamp = await _cacheService.ReadTimestamp(applicationFile, cancellationToken);

                _logger.LogInformation(
                    "Checking for a newer version of the application: {Identifier} [Timestamp: {LocalTimestamp}]",
                    identifier, localTimestamp);

                // Any difference counts as an update, so an older server timestamp also triggers a
                // new download.
                hasToUpdate = serverTimestamp != localTimestamp;

                if (hasToUpdate)
                {
                    // The old extraction is removed here so that Extract can move the new one into
                    // the same path.
                    _fileSystem.Directory.Delete(applicationDirectoryPath, true);

                    _logger.LogInformation("New application version detected: {Identifier}", identifier);
                }
                else
                {
                    _logger.LogInformation("No new application version detected: {Identifier}", identifier);
                }
            }
            else
            {
                _logger.LogInformation("Local application doesn't exist: {Identifier}", identifier);

                hasToUpdate = true;
            }

            return (hasToUpdate, filePath, serverTimestamp, executableFilename);
        }
        catch (ApiException e)
        {
            _logger.LogError(e, "Request failed: [Status -> {StatusCode}] [Reason -> {Response}]", e.StatusCode,
                e.Response);

            // On an API error the caller gets no update and null paths; exceptions of any other
            // type propagate.
            return (false, null, default, null);
        }
    }

    public async Task<string> Download(string identifier, string filePath, ulong serverTimestamp,
        IProgress<float> progress, CancellationToken cancellationToken)
    {
        var applicationMetadata = _applicationMap.Resolve(identifier);

        var tokens = filePath.Split('.');
        var extension = tokens[tokens.Length - 1];

        var applicationFilename = $"{applicationMetadata.GetFileSystemName()}.{extension}";

        var applicationFile = new ApplicationFile(_fileSystem, applicationFilename);

        _logger.LogInformation("Downloading application: {FilePath}", filePath);

        // The stream is disposed before the timestamp is written, so a failed or cancelled
        // download records no new timestamp.
        await using (var fileStream = _cacheService.CreateFileStreamToWrite(_fileSystem, applicationFile))
        {
            await _fileDownloader.Start(new Uri(filePath), fileStream, progress, cancellationToken);
        }

        applicationFile.Timestamp = serverTimestamp;
        await _cacheService.WriteTimestamp(applicationFile, cancellationToken);

        _logger.LogInformation("Application downloaded: {FilePath}", filePath);

        // Returns the compressed file's absolute path, which is the input that Extract expects.
        return _cacheService.GetAbsolutePath(applicationFile);
    }

    public void Extract(string applicationFilePath)
    {
        var destinationPath = _fileSystem.Path.Combine(_fileSystem.Path.GetDirectoryName(applicationFilePath),
            _fileSystem.Path.GetFileNameWithoutExtension(applicationFilePath));

        // Extraction goes into a "_temp" sibling first, and a leftover from an earlier run is
        // removed beforehand.
        var tempDestinationPath = destinationPath + "_temp";

        if (_fileSystem.Directory.Exists(tempDestinationPath))
        {
            _fileSystem.Directory.Delete(tempDestinationPath, true);
        }

        var result = _fileService.ExtractToDirectory(applicationFilePath, tempDestinationPath);

        // Only a successful extraction replaces the destination and deletes the archive; on
        // failure both the archive and the temp directory stay behind.
        if (result)
        {
            _fileSystem.Directory.Move(tempDestinationPath, destinationPath);

            _fileSystem.File.Delete(applicationFilePath);
        }
    }

    public string GetAbsolutePath(string identifier)
    {
        var applicationMetadata = _applicationMap.Resolve(identifier);

        // No extension is added here, so the result is the path of the extracted directory, as
        // computed in Extract.
        var applicationFile = new ApplicationFile(_fileSystem, applicationMetadata.GetFileSystemName());

        return _cacheService.GetAbsolutePath(applicationFile);
    }

    /// <summary>
    /// A cache entry under "applications"; Timestamp has to be set before WriteTimestamp is called
    /// for it.
    /// </summary>
    internal sealed class ApplicationFile : ICacheable
    {
        private readonly IFileSystem _fileSystem;

        public string FileName { get; }

        public string RelativePath => _fileSystem.Path.Combine("applications", FileName);

        public ulong Timestamp { get; set; }

        public ApplicationFile(IFileSystem fileSystem, string fileName)
        {
            _fileSystem = fileSystem;
            FileName = fileName;
        }
    }
}
