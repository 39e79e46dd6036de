/*
 * Wraps an IUpdater and logs a localized message around each update step: checking, downloading
 * and installing. Whether updates run is governed by Enabled, which comes from the updates
 * configuration read once in the constructor. Results from the updater are passed back unchanged.
 */
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Threading;
using System.Threading.Tasks;
using Lorronix.Applications.Updates;

namespace Lorronix.Player.Library.Updates
{
    internal sealed class UpdatesChecker : IUpdatesChecker
    {
        private readonly UpdatesConfiguration _updatesConfiguration;
        private readonly ILogger<UpdatesChecker> _logger;
        private readonly IStringLocalizer _stringLocalizer;
        private readonly IUpdater _updater;

        /// <summary>
        /// Reads the configuration snapshot taken at construction.
        /// </summary>
        public bool Enabled => _updatesConfiguration.Enabled;

        public UpdatesChecker(
            IOptions<UpdatesConfiguration> updatesConfigurationAccessor,
            ILogger<UpdatesChecker> logger,
            IStringLocalizer stringLocalizer,
            IUpdater updater)
        {
            _updatesConfiguration = updatesConfigurationAccessor.Value;
            _logger = logger;
            _stringLocalizer = stringLocalizer;
            _updater = updater;
        }

        public async Task<bool> HasToUpdate(CancellationToken cancellationToken)
        {
            // The localized text is passed as a structured log argument rather than as the message
            // template.
            _logger.LogInformation("{CheckingVersion}", _stringLocalizer.GetString("Update_CheckingVersion"));

            // The result is only logged here, then returned as-is.
            bool hasToUpdate = await _updater.HasToUpdate(cancellationToken);

            if (hasToUpdate)
            {
                _logger.LogInformation("{NewVersionFound}", _stringLocalizer.GetString("Update_NewVersionFound"));
            }
            else
            {
                _logger.LogInformation("{NoVersionFound}", _stringLocalizer.GetString("Update_NoVersionFound"));
            }

            return hasToUpdate;
        }

        public async Task<string?> Download(IProgress<float> progress, CancellationToken cancellationToken)
        {
            // If the updater throws, the exception propagates and the downloaded message below is
            // never logged.
            _logger.LogInformation("{NewVersionFound}", _stringLocalizer.GetString("Update_NewVersionFound"));

            // The path may be null, and the caller receives it unchanged.
            string? updatePath = await _updater.Download(progress, cancellationToken);

            _logger.LogInformation("{NewVersionDownloaded}", _stringLocalizer.GetString("Update_NewVersionDownloaded"));

            return updatePath;
        }

        /// <summary>
        /// Delegates straight to the updater with no logging, returning its success flag.
        /// </summary>
        public bool Install(string filePath)
        {
            return _updater.Install(filePath);
        }
    }
}
