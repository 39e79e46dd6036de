/*
 * Refreshes the application file map on sync and prunes duplicate application files for derived
 * services. Given duplicate groups, it keeps the most recently written file in each group, deletes
 * the others through the file service, and returns the deleted paths.
 */
namespace Lorronix.Library.Services.Applications.Communication
{
    using System;
    using System.Collections.Generic;
    using System.IO.Abstractions;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using FluentResults;
    using Lorronix.Library.File.Applications.Files;
    using Lorronix.Library.Services.Applications.Validation;
    using Lorronix.Metadata.Applications;

    public abstract class BaseApplicationsService : IApplicationsService
    {
        private readonly IApplicationsFileService _applicationsFileService;
        /// <summary>
        /// Protected so derived services use the same file system abstraction that is used here to
        /// read timestamps.
        /// </summary>
        protected readonly IFileSystem fileSystem;

        protected BaseApplicationsService(
            IApplicationsFileService applicationsFileService,
            IFileSystem fileSystem)
        {
            _applicationsFileService = applicationsFileService;
            this.fileSystem = fileSystem;
        }

        public async Task Sync(string applicationIdentifier, CancellationToken cancellationToken)
        {
            await _applicationsFileService.UpdateMap(cancellationToken);
        }

        /// <summary>
        /// All groups are ranked before any file is deleted, so every timestamp is read before the
        /// first deletion. Ranking uses last write time and ignores the group's
        /// ApplicationToRemove. Example: a group whose files were written at 10:00, 11:00 and 12:00
        /// keeps the 12:00 file, and the other two are deleted and returned. A group with only one
        /// usable path deletes nothing.
        /// </summary>
        protected IEnumerable<string> BackupOldDuplicatedApplications(IEnumerable<DuplicatedApplicationsValidationResult.DuplicatedApplicationGroup> duplicatedApplicationGroups)
        {
            var duplicatedApplications = new List<(string FilePath, ApplicationMetadata ApplicationMetadata)>();
            foreach (var duplicatedApplicationGroup in duplicatedApplicationGroups)
            {
                var duplicatedApplicationsInGroup = new Dictionary<(string FilePath, ApplicationMetadata ApplicationMetadata), DateTime>();
                foreach (var duplicatedApplication in duplicatedApplicationGroup.Applications)
                {
                    var duplicatedApplicationFilePath = duplicatedApplication.FilePath;
                    // An entry without a path cannot be timed or deleted, so it drops out and is
                    // neither kept nor deleted.
                    if (string.IsNullOrEmpty(duplicatedApplicationFilePath))
                    {
                        continue;
                    }

                    var lastWriteTimeUtc = fileSystem.File.GetLastWriteTimeUtc(duplicatedApplicationFilePath);

                    // Add throws if the same path and metadata pair appears twice in one group.
                    duplicatedApplicationsInGroup.Add((duplicatedApplicationFilePath, duplicatedApplication.ApplicationMetadata), lastWriteTimeUtc);
                }

                duplicatedApplications.AddRange(
                    duplicatedApplicationsInGroup.OrderByDescending(s => s.Value).Skip(1).Select(s => s.Key)
                    );
            }

            foreach (var duplicatedApplication in duplicatedApplications)
            {
                var duplicatedApplicationFilePath = duplicatedApplication.FilePath;

                _applicationsFileService.DeleteFileAtPath(duplicatedApplicationFilePath, true);
            }

            // Copied to an array so callers get a fixed list of deleted paths and do not run the
            // query again.
            return duplicatedApplications.Select(s => s.FilePath).ToArray();
        }
    }
}
