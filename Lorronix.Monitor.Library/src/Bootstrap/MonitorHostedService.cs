/*
 * Makes sure the storage folders named in the monitor and file options exist when the host starts.
 * The constructor reads both option sets once through their accessors. StartAsync then checks each
 * configured path in turn, skips any that is null or empty, and creates only those not already
 * present. All folder calls go through the injected IFileSystem abstraction rather than static
 * System.IO calls. StopAsync has nothing to undo.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using System.IO.Abstractions;
using System.Threading;
using System.Threading.Tasks;
using Lorronix.Library.File.Files;
using Lorronix.Monitor.Library;
using Lorronix.Monitor.Library.Configuration;
using FileOptions = Lorronix.Library.File.Files.FileOptions;

namespace Lorronix.Monitor.Library.Bootstrap
{
    internal sealed class MonitorHostedService : IHostedService
    {
        private readonly IFileSystem _fileSystem;
        private readonly FileOptions _fileOptions;
        private readonly MonitorOptions _monitorOptions;

        public MonitorHostedService(IFileSystem fileSystem, IOptions<FileOptions> fileOptionsAccessor, IOptions<MonitorOptions> monitorOptionsAccessor)
        {
            _fileSystem = fileSystem;
            _fileOptions = fileOptionsAccessor.Value;
            _monitorOptions = monitorOptionsAccessor.Value;
        }

        #region IHostedService

        /// <summary>
        /// Runs synchronously and returns a completed task. The three Monitor paths (user data,
        /// application data, logs) are handled before the two File paths. When two options name the
        /// same folder, the Exists check makes the second pass a no-op.
        /// </summary>
        public Task StartAsync(CancellationToken cancellationToken)
        {
            // The creation of Monitor paths must be handled here
            if (!string.IsNullOrEmpty(_monitorOptions.UserDataPath) && !_fileSystem.Directory.Exists(_monitorOptions.UserDataPath))
            {
                _fileSystem.Directory.CreateDirectory(_monitorOptions.UserDataPath);
            }
            if (!string.IsNullOrEmpty(_monitorOptions.ApplicationDataPath) && !_fileSystem.Directory.Exists(_monitorOptions.ApplicationDataPath))
            {
                _fileSystem.Directory.CreateDirectory(_monitorOptions.ApplicationDataPath);
            }
            if (!string.IsNullOrEmpty(_monitorOptions.LogsPath) && !_fileSystem.Directory.Exists(_monitorOptions.LogsPath))
            {
                _fileSystem.Directory.CreateDirectory(_monitorOptions.LogsPath);
            }

            // The creation of File paths must be handled here
            if (!string.IsNullOrEmpty(_fileOptions.UserDataPath) && !_fileSystem.Directory.Exists(_fileOptions.UserDataPath))
            {
                _fileSystem.Directory.CreateDirectory(_fileOptions.UserDataPath);
            }
            if (!string.IsNullOrEmpty(_fileOptions.ApplicationDataPath) && !_fileSystem.Directory.Exists(_fileOptions.ApplicationDataPath))
            {
                _fileSystem.Directory.CreateDirectory(_fileOptions.ApplicationDataPath);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// StartAsync holds nothing open, so there is nothing to release on stop.
        /// </summary>
        public Task StopAsync(CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }

        #endregion
    }
}
