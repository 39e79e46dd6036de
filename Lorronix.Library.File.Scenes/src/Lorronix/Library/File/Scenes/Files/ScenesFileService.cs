/*
 * Keeps an in-memory index of the scene files in the scenes folder, keyed by identifier and
 * two-part version, and performs the file operations that change that folder. The host calls
 * StartAsync first, which creates the folder and fills the index from a disk scan through the
 * metadata reader. Every lookup by identifier and version then goes through that index, so it must
 * be filled before GetMetadata, GetFilePath, Extract or DeleteFile are called. CreateFile and the
 * delete methods update disk and index together and announce each affected file path through the
 * messenger.
 */
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Messaging;
using FluentResults;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Lorronix.Library.File.Files;
using FileOptions = Lorronix.Library.File.Files.FileOptions;
using Lorronix.Library.Scenes.Metadata;
using Lorronix.Metadata.Scenes;
using Lorronix.Library.File.Scenes.Messages;


namespace Lorronix.Library.File.Scenes.Files;

internal sealed class ScenesFileService : IHostedService, IScenesFileService
{
    /// <summary>
    /// Holds one entry, the same extension as Constants.SceneExtension, which GetLocalFilePaths and
    /// GetFilePath use.
    /// </summary>
    public IEnumerable<string> AvailableSceneExtensions { get; } = [".lorronix"];
    
    private readonly string _scenesPath;
    private readonly string _relativeScenesPath;

    private readonly IFileService _fileService;
    private readonly IFileSystem _fileSystem;
    private readonly ILogger<ScenesFileService> _logger;
    private readonly IMessenger _messenger;
    private readonly ISceneMetadataReaderService _sceneMetadataReaderService;

    /// <summary>
    /// Index keys compare strings ordinally and case-sensitively, and the version part is the
    /// two-part short form, so versions "1.2.0" and "1.2.7" of one identifier share an entry.
    /// </summary>
    private readonly Dictionary<(string Identifier, string Version), SceneMetadata> _scenesMap = [];
    
    public ScenesFileService(IFileService fileService, IFileSystem fileSystem, ILogger<ScenesFileService> logger,
        IMessenger messenger, IOptions<FileOptions> fileOptionsAccessor, IOptions<ScenesFileOptions> scenesFileOptionsAccessor, ISceneMetadataReaderService sceneMetadataReaderService)
    {
        _fileService = fileService;
        _fileSystem = fileSystem;
        _logger = logger;
        _messenger = messenger;
        _sceneMetadataReaderService = sceneMetadataReaderService;
        
        var applicationDataPath = fileOptionsAccessor.Value.ApplicationDataPath;
        _scenesPath = scenesFileOptionsAccessor.Value.ScenesPath;
        // Removes the application data path, then drops the first remaining character, which is
        // the separator left behind: with an application data path of "/data" and a scenes path of
        // "/data/scenes" this yields "scenes".
        _relativeScenesPath = _scenesPath.Replace(applicationDataPath, string.Empty, StringComparison.Ordinal)[1..];
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        // The folder must exist before UpdateMap scans it.
        EnsureDirectory(_scenesPath);
        UpdateMap();
        return Task.CompletedTask;
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }
    
    public string GetRootPath(bool isRelative)
    {
        return isRelative ? _relativeScenesPath : _scenesPath;
    }
    
    /// <summary>
    /// Rebuilds the index from scratch; the disk scan runs before the old entries are cleared.
    /// </summary>
    public void UpdateMap()
    {
        var sceneFileInfos = _sceneMetadataReaderService.ReadAll(_scenesPath);
        _scenesMap.Clear();
        foreach (var metadata in sceneFileInfos.Select(m => m.Item2))
        {
            // Of two files with the same identifier and short version the first is mapped; the
            // duplicate check reports the other.
            _scenesMap.TryAdd((metadata.Identifier, metadata.GetLorronixShortVersion()), metadata);
        }
    }
    
    public IEnumerable<SceneMetadata> GetAllMetadata()
    {
        // Returns a copied array, so callers can go on enumerating it while the index changes.
        return _scenesMap.Select(m => m.Value).ToArray();
    }

    public SceneMetadata GetMetadata(string identifier, string version)
    {
        // Version.Parse throws on a malformed version, and the indexer throws KeyNotFoundException
        // when the scene is not indexed.
        var shortVersion = GetShortVersion(version);
        return _scenesMap[(identifier, shortVersion)];
    }
    
    public IEnumerable<string> GetLocalFilePaths()
    {
        // Lists the folder directly, not the index, so it can include files the index does not
        // hold, such as duplicates UpdateMap left unmapped.
        return _fileSystem.Directory.GetFiles(_scenesPath, $"*{Constants.SceneExtension}");
    }
    
    public async Task<string> CreateFile(string originalFilePath, CancellationToken cancellationToken)
    {
        var sceneMetadata = _sceneMetadataReaderService.Read(originalFilePath); 
        // The destination name comes from the metadata, not the source file name, so the same
        // metadata always maps to the same path.
        var destinationFilePath = GetFilePath(sceneMetadata, isRelative: false);
        
        // In case there is a file with the same ID and from the same scene version remove it from map and disk
        if (FileExists(sceneMetadata.Identifier, sceneMetadata.LorronixVersion))
        {
            // The disk is scanned again because the index stores metadata but not where the
            // matching file lives.
            var currentLocalFilePath = GetCurrentLocalFilePath(sceneMetadata.Identifier, sceneMetadata.LorronixVersion);
            
            // Indexed but no matching file on disk: only the stale index entry is dropped.
            if (string.IsNullOrEmpty(currentLocalFilePath))
            {
                Remove(sceneMetadata);
            }
            else
            {
                // Local copy same path case or we want to copy a file with the same metadata but it's not in the same location.
                if (destinationFilePath.Equals(currentLocalFilePath, StringComparison.Ordinal))
                {
                    // Same path: the old file is deleted without a backup, and DeleteFile also
                    // removes the index entry.
                    DeleteFile(sceneMetadata, backup: false);
                }
                else
                {
                    // It means we have a duplicated scene
                    DeleteFileAtPath(currentLocalFilePath, true);
                    // DeleteFileAtPath renamed the other file to .bak but does not touch the
                    // index, so the entry is removed here.
                    Remove(sceneMetadata);
                }
            }
        }
        
        await FileUtils.CopyFile(_fileSystem, originalFilePath, destinationFilePath, cancellationToken);
        
        // Dictionary.Add throws on an existing key; every branch above removes the entry first, so
        // this add succeeds.
        Add(sceneMetadata);
        
        // Sent only after the copy finishes and the index is updated.
        _messenger.Send(new LocalSceneFileCreatedMessage(destinationFilePath));
        
        return destinationFilePath;
    }
    
    public ResultBase Extract(string identifier, string version)
    {
        var sceneMetadata = GetMetadata(identifier, version);
        var filePath = GetFilePath(sceneMetadata, isRelative: false);
        var destinationFolderPath = GetDirectoryPath(sceneMetadata, isRelative: false);

        if (_fileSystem.Directory.Exists(destinationFolderPath))
        {
            // Any earlier extraction is removed first, because ExtractToDirectory is called with
            // overwrite set to false.
            _fileSystem.Directory.Delete(destinationFolderPath, recursive: true);
        }
        
        return _fileService.ExtractToDirectory(_fileSystem, filePath, destinationFolderPath, overwrite: false);
    }

    public bool FileExists(string identifier, string version)
    {
        var shortVersion = GetShortVersion(version);
        // Checks the index only, not the disk.
        return _scenesMap.ContainsKey((identifier, shortVersion));
    }

    public string GetFilePath(string identifier, string version, bool isRelative)
    {
        var sceneMetadata = GetMetadata(identifier, version);
        return GetFilePath(sceneMetadata, isRelative);
    }

    private string GetFilePath(SceneMetadata sceneMetadata, bool isRelative)
    {
        var fileName = sceneMetadata.GetFileSystemName() + Constants.SceneExtension;
        // The file sits directly in the scenes folder, named with the metadata's file-system name
        // plus ".lorronix".
        return _fileSystem.Path.Combine(isRelative ? _relativeScenesPath : _scenesPath, fileName);
    }
    
    private string? GetCurrentLocalFilePath(string identifier, string version)
    {
        var shortVersion = GetShortVersion(version);
        var localSceneFilePaths = _sceneMetadataReaderService.ReadAll(_scenesPath);
        // Matching here ignores case, unlike the index keys.
        var file = localSceneFilePaths.FirstOrDefault(sceneFilePath => sceneFilePath.Item2.Identifier.Equals(identifier, StringComparison.OrdinalIgnoreCase) &&
                                                                       sceneFilePath.Item2.GetLorronixShortVersion().Equals(shortVersion, StringComparison.OrdinalIgnoreCase));
        // When nothing matches, FirstOrDefault yields a default tuple whose path is null.
        return file.Item1;
    }

    public string GetDirectoryPath(string identifier, string version, bool isRelative)
    {
        var sceneMetadata = GetMetadata(identifier, version);
        return GetDirectoryPath(sceneMetadata, isRelative);
    }
    
    private string GetDirectoryPath(SceneMetadata sceneMetadata, bool isRelative)
    {
        // Same folder that DeleteFileAtPath derives from a scene file path: the file name without
        // its extension, next to the file.
        return _fileSystem.Path.Combine(isRelative ? _relativeScenesPath : _scenesPath, sceneMetadata.GetFileSystemName());
    }

    public void DeleteFile(string identifier, string version, bool backup)
    {
        var sceneMetadata = GetMetadata(identifier, version);
        DeleteFile(sceneMetadata, backup);
    }
    
    private void DeleteFile(SceneMetadata sceneMetadata, bool backup)
    {
        var filePath = GetFilePath(sceneMetadata, isRelative: false);

        DeleteFileAtPath(filePath, backup);

        Remove(sceneMetadata);
    }
    
    public void DeleteFileAtPath(string filePath, bool backup)
    {
        if (backup)
        {
            // The file is moved to the .bak name instead of deleted; if the move fails, the file
            // stays in place and the steps below still run.
            BackupFile(filePath);
        }
        else
        {
            _fileSystem.File.Delete(filePath);
        }
        
        // Delete the extracted scene folder
        var sceneFolderPath = _fileSystem.Path.Combine(_fileSystem.Path.GetDirectoryName(filePath)!, _fileSystem.Path.GetFileNameWithoutExtension(filePath));
        // The folder is the file name without extension, beside the file: "scenes/abc.lorronix"
        // maps to "scenes/abc".
        if (_fileSystem.Directory.Exists(sceneFolderPath))
        {
            _fileSystem.Directory.Delete(sceneFolderPath, recursive: true);
        }
        
        // Sent with the original path, also when the file was moved to a backup.
        _messenger.Send(new LocalSceneFileDeletedMessage(filePath));

    }

    /// <summary>
    /// Deletes only the extracted folders of indexed scenes; the scene files and the index are
    /// kept.
    /// </summary>
    public void DeleteDirectories() 
    {
        foreach (var sceneMetadata in _scenesMap.Values)
        {
            var directoryPath = GetDirectoryPath(sceneMetadata, isRelative: false);
            if (_fileSystem.Directory.Exists(directoryPath))
            {
                _fileSystem.Directory.Delete(directoryPath, recursive: true);
            }
        }
    }

    public bool BackupFile(string filePath)
    {
        var newFilePath = filePath + Constants.BackupExtension;
        try
        {
            // Overwrite replaces any earlier backup of the same file, so only the latest one is
            // kept.
            _fileSystem.File.Move(filePath, newFilePath, overwrite: true);
            _logger.LogWarning("Duplicated scene {BackupFilePath} backup file created", newFilePath);
            return true;
        }
        catch (Exception e)
        {
            // Failures are logged and reported through the return value instead of being thrown.
            _logger.LogError(e, "Could not create a backup copy of duplicated scene {BackupFilePath}: {Error}", newFilePath, e.Message);
        }

        return false;
    }
    
    private void Add(SceneMetadata sceneMetadata)
    {
        _scenesMap.Add((sceneMetadata.Identifier, sceneMetadata.GetLorronixShortVersion()), sceneMetadata);
    }
    
    private void Remove(SceneMetadata sceneMetadata)
    {
        _scenesMap.Remove((sceneMetadata.Identifier, sceneMetadata.GetLorronixShortVersion()));
    }
    
    private static string GetShortVersion(string version)
    {
        return Version.Parse(version).ToString(2);
    }
    
    private void EnsureDirectory(string directoryPath)
    {
        if (!_fileSystem.Directory.Exists(directoryPath))
        {
            _fileSystem.Directory.CreateDirectory(directoryPath);
        }
    }
}
