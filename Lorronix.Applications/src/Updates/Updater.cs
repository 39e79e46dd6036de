/*
 * Decides whether an update is available by fetching application info from the configured endpoint
 * with the "UpdaterHttpClient" named client. It stores that info in the base applicationData field
 * and compares its version with the local one. HasFreeSpaceToDownload then checks the Size from
 * the same data, so it can only return true after a successful HasToUpdate.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Lorronix.Library.Core.Utilities;
using Lorronix.Library.File.Files;
using Lorronix.Library.Machine;
using Lorronix.Library.Processes;
using Lorronix.Library.Serialization;
using Lorronix.Library.Serialization.Json;

namespace Lorronix.Applications.Updates
{
    internal class Updater : BaseUpdater
    {
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly UpdatesConfiguration _updatesConfiguration;
        private readonly IVersionProvider _versionProvider;

        public Updater(ICertificateValidator certificateValidator,
            IFileService fileService,
            IFileDownloader fileDownloader,
            IHttpClientFactory httpClientFactory,
            ILogger<Updater> logger,
            IProcessFactory processFactory,
            ISerializationService serializationService,
            IOptions<UpdatesConfiguration> updateConfigurationAccessor,
            IVersionProvider versionProvider)
            : base(logger, certificateValidator, fileService, fileDownloader, processFactory, serializationService)
        {
            _httpClientFactory = httpClientFactory;
            _updatesConfiguration = updateConfigurationAccessor.Value;
            _versionProvider = versionProvider;
        }

        public override async Task<bool> HasToUpdate(CancellationToken cancellationToken)
        {
            try
            {
                using var httpClient = _httpClientFactory.CreateClient("UpdaterHttpClient");
                var httpResponseMessage = await httpClient.GetAsync(_updatesConfiguration.InfoEndpoint, cancellationToken);
                // A non-success status throws and ends in the catch, so the result is false.
                httpResponseMessage.EnsureSuccessStatusCode();

                // applicationData is replaced before the version is parsed, so it holds the
                // fetched info even if the comparison below fails.
                applicationData = await serializer.DeserializeAsync<ApplicationData>(
                    await httpResponseMessage.Content.ReadAsStreamAsync(cancellationToken), cancellationToken);

                var localVersion = _versionProvider.GetVersion();
                // Version compares each component as a number, so a server version "1.10" counts
                // as newer than 1.9. A string that does not parse throws and gives false.
                var serverVersion = new Version(applicationData.Version);

                logger.LogInformation("[Current version: {LocalVersion}] [Server version: {RemoteVersion}]", localVersion, serverVersion);

                return localVersion < serverVersion;
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                logger.LogCritical(ex, "Error trying to check for updates.");
                return false;
            }
        }

        public override Task<bool> HasFreeSpaceToDownload(CancellationToken cancellationToken)
        {
            // Without fetched data there is no size to check, so the answer is false.
            var result = false;
            if (applicationData != null)
            {
                result = _fileService.HasFreeSpaceToDownload(applicationData.Size);
            }

            return Task.FromResult(result);
        }
    }
}
