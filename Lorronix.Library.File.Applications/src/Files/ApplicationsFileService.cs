/*
 * Keeps an in-memory index of the application packages in the applications folder, and adds, looks
 * up and removes those files. At host start it creates the folder and fills the map by reading the
 * metadata of each file with an accepted extension. CreateFile, DeleteFile and UpdateMap keep the
 * map in step with later changes. Lookups cut the caller's version to two parts, so "1.4.2" and
 * "1.4" find the same entry. Creating and deleting files is announced through the messenger.
 */
using System.IO.Abstractions;
using CommunityToolkit.Mvvm.Messaging;
using FluentResults;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Lorronix.Content.Encryption.Applications;
using Lorronix.Library.Applications.Metadata;
using Lorronix.Library.File.Applications.Messages;
using Lorronix.Library.File.Files;
using Lorronix.Metadata.Applications;
using FileOptions = Lorronix.Library.File.Files.FileOptions;

namespace Lorronix.Library.File.Applications.Files;

/// <summary>
/// Applications folder store: one map entry per identifier and major.minor version, with the file
/// that holds it. Encrypted packages are read through their clear header, zips through their
/// metadata.yml.
/// </summary>
internal sealed class ApplicationsFileService : IHostedService, IApplicationsFileService
{
    /// <summary>
    /// Both the current and the old package extension are accepted; ReadMetadata treats only the
    /// current one as an encrypted package.
    /// </summary>
    public IEnumerable<string> AvailableApplicationExtensions { get; } =
        [Constants.ApplicationExtension, Constants.ApplicationOldExtension];

    private readonly string _applicationsPath;
    private readonly string _relativeApplicationsPath;

    private readonly IApplicationEncryptionService _applicationEncryptionService;
    private readonly IApplicationMetadataReaderService _applicationMetadataReaderService;
    private readonly IFileSystem _fileSystem;
    private readonly ILogger<ApplicationsFileService> _logger;
    private readonly IMessenger _messenger;

    /// <summary>
    /// The value keeps the metadata together with the absolute path of the file it was read from.
    /// </summary>
    private readonly Dictionary<(string Identifier, string Version), (ApplicationMetadata Metadata, string FilePath)> _applicationsMap = [];

    public ApplicationsFileService(IApplicationEncryptionService applicationEncryptionService,
        IApplicationMetadataReaderService applicationMetadataReaderService, IFileSystem fileSystem,
        ILogger<ApplicationsFileService> logger, IMessenger messenger, IOptions<FileOptions> fileOptionsAccessor,
        IOptions<ApplicationsFileOptions> applicationsFileOptionsAccessor)
    {
        _applicationEncryptionService = applicationEncryptionService;
        _applicationMetadataReaderService = applicationMetadataReaderService;
        _fileSystem = fileSystem;
        _logger = logger;
        _messenger = messenger;

        // Post-configuration has already expanded environment variables in this path and set the
        // platform separator.
        _applicationsPath = applicationsFileOptionsAccessor.Value.ApplicationsPath;
        // Cuts the data path out of the applications path and trims leading separators, e.g.
        // "/d/applications" with data path "/d" gives "applications". If the data path does not
        // occur, only a leading separator is removed.
        _relativeApplicationsPath = _applicationsPath.Replace(fileOptionsAccessor.Value.ApplicationDataPath, string.Empty, StringComparison.Ordinal)
            .TrimStart(_fileSystem.Path.DirectorySeparatorChar);
    }

    public async Task StartAsync(CancellationToken cancellationToken)
    {
        // Does nothing if the folder exists, so a fresh install scans an empty folder instead of
        // failing.
        _fileSystem.Directory.CreateDirectory(_applicationsPath);
        var result = await UpdateMap(cancellationToken);
        // A failed scan is only logged; the host still starts, with the map left empty.
        if (result.IsFailed)
        {
            _logger.LogError("Could not read the applications folder: {Errors}", string.Join("; ", result.Errors));
        }
    }

    public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;

    public string GetRootPath(bool isRelative) => isRelative ? _relativeApplicationsPath : _applicationsPath;

    /// <summary>
    /// Reads all metadata into a list first and only then clears and refills the map. An exception
    /// while listing or reading files therefore leaves the previous map unchanged. Files whose
    /// metadata cannot be read are logged and skipped, and the rest of the update still goes ahead.
    /// </summary>
    public async Task<ResultBase> UpdateMap(CancellationToken cancellationToken)
    {
        try
        {
            var applications = new List<(ApplicationMetadata, string)>();
            foreach (var filePath in GetLocalFilePaths())
            {
                var metadataResult = await ReadMetadata(filePath, cancellationToken);
                if (metadataResult.IsFailed)
                {
                    _logger.LogWarning("Application file {FilePath} skipped: {Errors}", filePath, string.Join("; ", metadataResult.Errors));
                    continue;
                }

                applications.Add((metadataResult.Value, filePath));
            }

            _applicationsMap.Clear();
            foreach (var application in applications)
            {
                // Two files with the same identifier and major.minor version share a key, and the
                // one enumerated later replaces the earlier one.
                _applicationsMap[GetKey(application.Item1)] = application;
            }

            return Result.Ok();
        }
        catch (Exception e)
        {
            return Result.Fail(new Error("Could not update the applications map").CausedBy(e));
        }
    }

    /// <summary>
    /// ToArray copies the values, so the result does not change when the map changes later.
    /// </summary>
    public IEnumerable<ApplicationMetadata> GetAllMetadata() => _applicationsMap.Values.Select(a => a.Metadata).ToArray();

    /// <summary>
    /// Throws KeyNotFoundException when no entry exists; FileExists checks this first.
    /// </summary>
    public ApplicationMetadata GetMetadata(string identifier, string version) =>
        _applicationsMap[(identifier, GetShortVersion(version))].Metadata;

    /// <summary>
    /// Lists only the top level of the folder and compares extensions ordinally, so an extension
    /// that differs only in case is not accepted.
    /// </summary>
    public IEnumerable<string> GetLocalFilePaths() =>
        _fileSystem.Directory.GetFiles(_applicationsPath)
            .Where(f => AvailableApplicationExtensions.Contains(_fileSystem.Path.GetExtension(f), StringComparer.Ordinal))
            .ToArray();

    /// <summary>
    /// Reads the source's metadata first, so an unreadable file is refused before anything in the
    /// folder changes. The destination name is the metadata's file system name plus the source's
    /// extension.
    /// </summary>
    public async Task<Result<string>> CreateFile(string originalFilePath, CancellationToken cancellationToken)
    {
        try
        {
            var metadataResult = await ReadMetadata(originalFilePath, cancellationToken);
            if (metadataResult.IsFailed)
            {
                return Result.Fail<string>(metadataResult.Errors);
            }

            var metadata = metadataResult.Value;
            var destinationFilePath = _fileSystem.Path.Combine(_applicationsPath,
                metadata.GetFileSystemName() + _fileSystem.Path.GetExtension(originalFilePath));

            // A file with the same identifier and version is replaced; one under another name is a
            // duplicate and is kept as a backup.
            if (_applicationsMap.TryGetValue(GetKey(metadata), out var current))
            {
                // When the paths are equal, the old file is deleted outright. In either case its
                // extracted folder is removed and a deletion message is sent.
                DeleteFileAtPath(current.FilePath, backup: !destinationFilePath.Equals(current.FilePath, StringComparison.Ordinal));
                _applicationsMap.Remove(GetKey(metadata));
            }

            await FileUtils.CopyFile(_fileSystem, originalFilePath, destinationFilePath, cancellationToken);
            // The entry points at the copy, not at originalFilePath.
            _applicationsMap[GetKey(metadata)] = (metadata, destinationFilePath);

            // Sent only after the copy and the map update have succeeded; an exception goes to the
            // catch instead.
            _messenger.Send(new LocalApplicationFileCreatedMessage(destinationFilePath));

            // The implicit conversion wraps the path in a successful Result<string>.
            return destinationFilePath;
        }
        catch (Exception e)
        {
            return Result.Fail<string>(new Error($"Could not add the application file {originalFilePath}").CausedBy(e));
        }
    }

    /// <summary>
    /// Counts only map entries, so a file placed in the folder by other means counts after the next
    /// UpdateMap.
    /// </summary>
    public bool FileExists(string identifier, string version) =>
        _applicationsMap.ContainsKey((identifier, GetShortVersion(version)));

    public string GetFilePath(string identifier, string version, bool isRelative)
    {
        var filePath = _applicationsMap[(identifier, GetShortVersion(version))].FilePath;
        // The relative form joins the relative root with the file name, e.g. "applications" plus
        // the name; a missing entry throws, as in GetMetadata.
        return isRelative ? _fileSystem.Path.Combine(_relativeApplicationsPath, _fileSystem.Path.GetFileName(filePath)) : filePath;
    }

    /// <summary>
    /// For a file added through CreateFile this is the folder DeleteFileAtPath removes, since that
    /// file is also named after GetFileSystemName.
    /// </summary>
    public string GetDirectoryPath(string identifier, string version, bool isRelative) =>
        _fileSystem.Path.Combine(GetRootPath(isRelative), GetMetadata(identifier, version).GetFileSystemName());

    public void DeleteFile(string identifier, string version, bool backup)
    {
        // The path is resolved before the entry is removed, because GetFilePath needs the entry.
        DeleteFileAtPath(GetFilePath(identifier, version, isRelative: false), backup);
        _applicationsMap.Remove((identifier, GetShortVersion(version)));
    }

    /// <summary>
    /// Removes or backs up the file and its extracted folder but leaves the map unchanged.
    /// </summary>
    public void DeleteFileAtPath(string filePath, bool backup)
    {
        // When the backup move fails, BackupFile only logs the error, and the extracted folder is
        // still removed below.
        if (backup)
        {
            BackupFile(filePath);
        }
        else
        {
            _fileSystem.File.Delete(filePath);
        }

        // The extracted folder is the file path without its extension, in the same directory, e.g.
        // "apps/name" plus an extension gives "apps/name".
        var applicationFolderPath = _fileSystem.Path.Combine(_fileSystem.Path.GetDirectoryName(filePath)!,
            _fileSystem.Path.GetFileNameWithoutExtension(filePath));
        if (_fileSystem.Directory.Exists(applicationFolderPath))
        {
            _fileSystem.Directory.Delete(applicationFolderPath, recursive: true);
        }

        // Sent for both deletion and backup, with the path the file had before.
        _messenger.Send(new LocalApplicationFileDeletedMessage(filePath));
    }

    public bool BackupFile(string filePath)
    {
        var newFilePath = filePath + Constants.BackupExtension;
        try
        {
            // Overwriting replaces an earlier backup of the same file, so only the latest backup
            // is kept.
            _fileSystem.File.Move(filePath, newFilePath, overwrite: true);
            _logger.LogWarning("Duplicated application {BackupFilePath} backup file created", newFilePath);
            return true;
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Could not create a backup copy of duplicated application {BackupFilePath}", newFilePath);
        }

        // Reached only when the move threw, so callers get false instead of an exception.
        return false;
    }

    private async Task<Result<ApplicationMetadata>> ReadMetadata(string filePath, CancellationToken cancellationToken)
    {
        // Only the current extension is read as an encrypted package from a stream; any other
        // accepted extension goes to the metadata reader by path.
        if (_fileSystem.Path.GetExtension(filePath).Equals(Constants.ApplicationExtension, StringComparison.Ordinal))
        {
            // The stream is disposed when the method returns, after the encryption service has
            // finished reading it.
            await using var stream = _fileSystem.File.OpenRead(filePath);
            return await _applicationEncryptionService.ReadMetadata(stream, cancellationToken);
        }

        return _applicationMetadataReaderService.Read(filePath);
    }

    /// <summary>
    /// The metadata's short version must give the same two-part text as GetShortVersion, or lookups
    /// by version string miss the entry.
    /// </summary>
    private static (string, string) GetKey(ApplicationMetadata metadata) =>
        (metadata.Identifier, metadata.GetLorronixShortVersion());

    private static string GetShortVersion(string version) => Version.Parse(version).ToString(2);
}
