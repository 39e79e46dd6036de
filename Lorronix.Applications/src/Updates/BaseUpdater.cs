/*
 * Shared download-and-install flow for application updates. A subclass's HasToUpdate must fill the
 * protected applicationData first. Download then saves applicationData.Url to a uniquely named
 * temp file, unpacking a .zip and picking an .exe from it. Install checks the file's signature
 * through ICertificateValidator before starting it as a process with the configured arguments.
 * Failures are logged as critical and reported as null or false, while cancellation during
 * Download propagates.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Lorronix.Library.File.Files;
using Lorronix.Library.Machine;
using Lorronix.Library.Processes;
using Lorronix.Library.Serialization;
using Lorronix.Library.Serialization.Json;

namespace Lorronix.Applications.Updates
{
    public abstract class BaseUpdater : IUpdater
    {
        private readonly ICertificateValidator _certificateValidator;
        protected readonly IFileService _fileService;
        private readonly IFileDownloader _fileDownloader;
        private readonly IProcessFactory _processFactory;
        protected readonly ISerializer serializer;
        protected readonly ILogger<BaseUpdater> logger;
        /// <summary>
        /// Set by the subclass's HasToUpdate and null until then; Download reads Url from it and
        /// Install reads Arguments.
        /// </summary>
        protected ApplicationData applicationData;

        protected BaseUpdater(ILogger<BaseUpdater> logger,
            ICertificateValidator certificateValidator,
            IFileService fileService,
            IFileDownloader fileDownloader,
            IProcessFactory processFactory,
            ISerializationService serializationService)
        {
            this.logger = logger;
            _certificateValidator = certificateValidator;
            _fileService = fileService;
            _fileDownloader = fileDownloader;
            _processFactory = processFactory;
            serializer = serializationService.GetJsonSerializer();
        }

        public async Task<string> Download(IProgress<float> progress, CancellationToken cancellationToken)
        {
            try
            {
                // AbsolutePath drops any query string, so a URL whose path ends in /setup.zip
                // followed by a query gives ".zip". A path with no extension gives a temp file
                // with none.
                var extension = Path.GetExtension(applicationData.Url.AbsolutePath);

                // Download application
                var tempFilePath = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}{extension}");
                // The using block closes the file before it is extracted or returned.
                await using (var stream = File.Create(tempFilePath))
                {
                    var downloadResult = await _fileDownloader.Start(applicationData.Url, stream, progress, cancellationToken);
                    if (downloadResult.IsFailed)
                    {
                        logger.LogCritical("Error trying to download an update: {Errors}", downloadResult.Errors);
                        return null;
                    }
                }

                // The comparison is case-sensitive, so only a lowercase .zip extension triggers
                // extraction; any other file is returned as downloaded.
                if (extension.Equals(".zip", StringComparison.Ordinal))
                {
                    // Extract zip.
                    var tempFolderPath = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}");
                    var isSafe = _fileService.ExtractToDirectory(tempFilePath, tempFolderPath, false);
                    if (!isSafe)
                    {
                        // The throw lands in the catch below, so an unsafe archive ends as a null
                        // result.
                        throw new InvalidDataException($"Dangerous zip on '{tempFilePath}', extraction aborted.");
                    }
                    // Takes the first .exe in the archive's top folder. An archive without one
                    // throws IndexOutOfRangeException, which also yields null.
                    tempFilePath = Directory.GetFiles(tempFolderPath, "*.exe")[0];
                }

                return tempFilePath;
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                logger.LogCritical(ex, "Error trying to download an update.");
                return null;
            }
        }

        public bool Install(string filePath) =>
            Install(filePath, string.Empty);

        public bool Install(string filePath, string additionalArguments)
        {
            try
            {
                // A null applicationData gives empty base arguments, so Install also works on a
                // file never prepared by HasToUpdate.
                var arguments = applicationData?.Arguments ?? string.Empty;
                if (!string.IsNullOrEmpty(additionalArguments))
                {
                    // E.g. Arguments "/quiet" plus additional "/norestart" gives "/quiet
                    // /norestart".
                    arguments += " " + additionalArguments;
                }

                // The signature check comes before any process is created, so an untrusted or
                // unreadable file is never started.
                if (!VerifyFileSigned(filePath))
                {
                    return false;
                }

                // true means the process was started; its exit is not awaited here.
                using var process = _processFactory.Create(filePath, arguments, false, true);
                process.Start();
                return true;

            }
            catch (Exception ex)
            {
                logger.LogCritical(ex, "Error trying to install an update.");
                return false;
            }
        }

        private bool VerifyFileSigned(string filePath)
        {
            try
            {
                // An exception from the validator, such as for a file with no signature, is
                // treated as untrusted.
                var isValid = _certificateValidator.Validate(filePath);
                if (!isValid)
                {
                    logger.LogCritical("Trying to install an untrusted file: {FilePath}", filePath);
                }

                return isValid;
            }
            catch (Exception ex)
            {
                logger.LogCritical(ex, "Error trying to verify installer signature: {FilePath}", filePath);
                return false;
            }
        }

        /// <summary>
        /// Must fill applicationData before Download is called.
        /// </summary>
        public abstract Task<bool> HasToUpdate(CancellationToken cancellationToken);

        public abstract Task<bool> HasFreeSpaceToDownload(CancellationToken cancellationToken);
    }
}
