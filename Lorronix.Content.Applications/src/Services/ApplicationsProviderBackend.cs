/*
 * Fetches applications through IApplicationsClient and maps them to ApplicationData for the
 * configured platform. An application is kept only if its status is PublishedAsVotable and it has
 * a file whose Platform equals the configured one. The first such file supplies the version,
 * engine, size, timestamp and extension fields. Enabled mirrors the options, and
 * ApplicationsProvider checks it before calling GetAll. Client errors are returned as failed
 * Results.
 */
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FluentResults;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Lorronix.Content.Applications.Clients;
using Lorronix.Metadata.Applications;

namespace Lorronix.Content.Applications.Services
{
    internal sealed class ApplicationsProviderBackend : IApplicationsProviderBackend
    {
        private readonly IFileSystem _fileSystem;
        private readonly IServiceProvider _serviceProvider;
        private readonly ApplicationsProviderBackendOptions _applicationsProviderBackendOptions;

        public bool Enabled => _applicationsProviderBackendOptions.Enabled;

        public ApplicationsProviderBackend(
            IFileSystem fileSystem,
            IOptions<ApplicationsProviderBackendOptions> applicationsProviderBackendOptionsAccessor,
            IServiceProvider serviceProvider
        )
        {
            _fileSystem = fileSystem;
            _serviceProvider = serviceProvider;
            // The options value is read once here, and every later call uses this captured
            // instance.
            _applicationsProviderBackendOptions = applicationsProviderBackendOptionsAccessor.Value;
        }

        public async Task<Result<IEnumerable<ApplicationData>>> GetAll(CancellationToken cancellationToken)
        {
            // The client is resolved per call and before the try, so a missing registration throws
            // rather than failing the Result.
            var client = _serviceProvider.GetRequiredService<IApplicationsClient>();

            try
            {
                var applications = await client.GetAllAsync(true, false, true, false, cancellationToken);

                var applicationDatas = new List<ApplicationData>();
                foreach (var application in applications)
                {
                    if (application.Status == ApplicationStatus.PublishedAsVotable)
                    {
                        // A null Files list gives null here, and the application is skipped. When
                        // several files match the platform, only the first is used.
                        var applicationFile = application.Files?.FirstOrDefault(f => IsFileValid(f));

                        if (applicationFile != null)
                        {
                            applicationDatas.Add(MapApplicationData(application, applicationFile));
                        }
                    }
                }

                // The list becomes a successful Result through the library's implicit conversion.
                return applicationDatas;
            }
            catch (ApiException<ProblemDetails> ex)
            {
                return Result.Fail(new Error(ex.Result.Detail).CausedBy(ex));
            }
            catch (Exception ex)
            {
                return Result.Fail(new Error("Failed to retrieve applications").CausedBy(ex));
            }
        }

        private ApplicationData MapApplicationData(
            ApplicationModel application,
            ApplicationFileModel applicationFile
        )
        {
            // A non-empty ThumbnailUrl that new Uri cannot parse throws, and GetAll's catch then
            // fails the whole fetch. Engine uses a case-sensitive TryParse, so a null or unknown
            // engine name maps to null. FileExtension keeps the leading dot: a file identifier of
            // app.zip gives .zip, and no extension gives an empty string. Missing User data gives
            // empty names, and the organization falls back to OrganizationId when Organization is
            // null.
            return new ApplicationData()
            {
                Id = application.Id,
                Identifier = application.Identifier,
                Name = application.Name,
                Description = application.Description,
                ThumbnailUrl = !string.IsNullOrEmpty(application.ThumbnailUrl)
                    ? new Uri(application.ThumbnailUrl)
                    : null,
                ThumbnailETag = application.ThumbnailETag,
                Tags = application.Tags,
                Locales = applicationFile.Locales,
                ApplicationVersion = applicationFile.ApplicationVersion,
                Engine = Enum.TryParse<ApplicationMetadata.EngineType>(applicationFile.Engine, out var engine)
                    ? engine
                    : null,
                EngineVersion = applicationFile.EngineVersion,
                LorronixVersion = applicationFile.LorronixVersion,
                ETag = applicationFile.ETag,
                Size = applicationFile.Size,
                Created = applicationFile.Created.UtcDateTime,
                Modified = applicationFile.Modified.UtcDateTime,
                FileExtension = _fileSystem.Path.GetExtension(applicationFile.Identifier),

                CreatedByIdentifier = application.UserId,
                CreatedByFirstName = application.User != null ? application.User.FirstName : string.Empty,
                CreatedByLastName = application.User != null ? application.User.LastName : string.Empty,
                CreatedByOrganization = application.Organization != null ? application.Organization.Name : application.OrganizationId,
            };
        }

        /// <summary>
        /// The file's Platform string must equal the enum value's name exactly, since the ordinal
        /// comparison is case-sensitive.
        /// </summary>
        private bool IsFileValid(ApplicationFileModel applicationFile)
        {
            return
                string.Equals(
                    applicationFile.Platform,
                    _applicationsProviderBackendOptions.Platform.ToString(),
                    StringComparison.Ordinal
                );
        }
    }
}
