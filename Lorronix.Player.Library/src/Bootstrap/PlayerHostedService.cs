/*
 * Prepares the player's storage when the host starts. It creates each configured data and log
 * directory that is missing, taken from both the player options and the file options, and then
 * initializes the cache service. Paths left null or empty are skipped rather than created.
 * Directories are created before the cache is initialized so that any the cache relies on already
 * exist. Stopping the host does nothing here.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Lorronix.Applications.Cache;
using Lorronix.Library.File.Files;
using Lorronix.Player.Library.Configuration;
using System.IO.Abstractions;
using FileOptions = Lorronix.Library.File.Files.FileOptions;

namespace Lorronix.Player.Library.Bootstrap
{
    internal sealed class PlayerHostedService : IHostedService
    {
        private readonly IFileSystem _fileSystem;

        private readonly ICacheService _cacheService;

        private readonly FileOptions _fileOptions;

        private readonly PlayerOptions _playerOptions;

        public PlayerHostedService(ICacheService cacheService,
                                   IFileSystem fileSystem,
                                   IOptions<FileOptions> fileOptionsAccessor,
                                   IOptions<PlayerOptions> playerOptionsAccessor)
        {
            _cacheService = cacheService;
            _fileSystem = fileSystem;
            _fileOptions = fileOptionsAccessor.Value;
            _playerOptions = playerOptionsAccessor.Value;
        }

        public async Task StartAsync(CancellationToken cancellationToken)
        {
            // CreateDirectory also builds any missing parent directories, so nested paths need no
            // further steps.
            if (!string.IsNullOrEmpty(_playerOptions.UserDataPath) && !_fileSystem.Directory.Exists(_playerOptions.UserDataPath))
            {
                _fileSystem.Directory.CreateDirectory(_playerOptions.UserDataPath);
            }
            if (!string.IsNullOrEmpty(_playerOptions.ApplicationDataPath) && !_fileSystem.Directory.Exists(_playerOptions.ApplicationDataPath))
            {
                _fileSystem.Directory.CreateDirectory(_playerOptions.ApplicationDataPath);
            }
            if (!string.IsNullOrEmpty(_playerOptions.LogsPath) && !_fileSystem.Directory.Exists(_playerOptions.LogsPath))
            {
                _fileSystem.Directory.CreateDirectory(_playerOptions.LogsPath);
            }
            // The file options carry their own user and application data paths. If these match the
            // player's paths, the existence check makes the second creation a no-op.
            if (!string.IsNullOrEmpty(_fileOptions.UserDataPath) && !_fileSystem.Directory.Exists(_fileOptions.UserDataPath))
            {
                _fileSystem.Directory.CreateDirectory(_fileOptions.UserDataPath);
            }
            if (!string.IsNullOrEmpty(_fileOptions.ApplicationDataPath) && !_fileSystem.Directory.Exists(_fileOptions.ApplicationDataPath))
            {
                _fileSystem.Directory.CreateDirectory(_fileOptions.ApplicationDataPath);
            }
            // Any exception from directory creation escapes before this call, so the cache is not
            // initialized on a failed start.
            await _cacheService.Initialize(cancellationToken);
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }
    }
}
