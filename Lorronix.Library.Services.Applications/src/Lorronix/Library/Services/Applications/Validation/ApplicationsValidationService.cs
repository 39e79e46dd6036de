/*
 * Detects duplicate applications by reading the metadata of every file under the applications root
 * and grouping entries that share an identifier and short version. CheckDuplicatedApplications
 * does the reading, grouping and warning log. ValidateDuplicatedApplications turns each group into
 * result objects and marks the earliest-created file as the one to remove. FindDuplicated reads
 * the root again on its own and lists every file whose identifier matches, whatever its version.
 * Failures from the metadata reader come back as failed results carrying the reader's errors.
 */
namespace Lorronix.Library.Services.Applications.Validation
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO.Abstractions;
    using System.Linq;
    using System.Text;
    using FluentResults;
    using Microsoft.Extensions.Logging;
    using Lorronix.Library.Applications.Metadata;
    using Lorronix.Library.File.Applications.Files;
    using Lorronix.Metadata.Applications;

    internal sealed class ApplicationsValidationService : IApplicationsValidationService
    {
        private readonly IApplicationsFileService _applicationsFileService;
        private readonly IApplicationMetadataReaderService _applicationMetadataReaderService;
        private readonly IFileSystem _fileSystem;
        private readonly ILogger<ApplicationsValidationService> _logger;

        public ApplicationsValidationService(
            IApplicationsFileService applicationsFileService,
            IApplicationMetadataReaderService applicationMetadataReaderService,
            IFileSystem fileSystem,
            ILogger<ApplicationsValidationService> logger)
        {
            _applicationsFileService = applicationsFileService;
            _applicationMetadataReaderService = applicationMetadataReaderService;
            _fileSystem = fileSystem;
            _logger = logger;
        }

        /// <summary>
        /// Success is true only when no group was found. Each group lists every file in it, so no
        /// group has fewer than two items.
        /// </summary>
        public Result<DuplicatedApplicationsValidationResult> ValidateDuplicatedApplications()
        {
            var resultCheckDuplicatedApplications = CheckDuplicatedApplications();
            if (resultCheckDuplicatedApplications.IsFailed)
            {
                return Result.Fail<DuplicatedApplicationsValidationResult>(resultCheckDuplicatedApplications.Errors);
            }
            var groupsDuplicated = resultCheckDuplicatedApplications.Value;

            var duplicatedApplicationGroups = new List<DuplicatedApplicationsValidationResult.DuplicatedApplicationGroup>();
            foreach (var group in groupsDuplicated)
            {
                var applications = new List<DuplicatedApplicationsValidationResult.DuplicatedApplicationItem>();
                foreach (var application in group)
                {
                    var applicationFilePath = application.FilePath;
                    var applicationMetadata = application.ApplicationMetadata;

                    applications.Add(new DuplicatedApplicationsValidationResult.DuplicatedApplicationItem(applicationFilePath, applicationMetadata));
                }
                // The oldest file is chosen by creation time: files created at 09:00 and 10:00
                // give the 09:00 one. Ties keep the first file in read order because OrderBy is
                // stable.
                var applicationToRemove = group.OrderBy(s => s.FileInfo.CreationTimeUtc.Ticks).First();

                duplicatedApplicationGroups.Add(new DuplicatedApplicationsValidationResult.DuplicatedApplicationGroup(
                    group.Key.Identifier,
                    group.Key.ShortVersion,
                    applications,
                    applications.First(s => s.FilePath.Equals(applicationToRemove.FilePath, StringComparison.Ordinal))));
            }

            return Result.Ok(new DuplicatedApplicationsValidationResult(groupsDuplicated.Length == 0, duplicatedApplicationGroups));
        }

        private Result<IGrouping<(string Identifier, string ShortVersion), (string FilePath, ApplicationMetadata ApplicationMetadata, IFileInfo FileInfo)>[]> CheckDuplicatedApplications()
        {
            var applicationsRootPath = _applicationsFileService.GetRootPath(false);

            var resultReadAll = _applicationMetadataReaderService.ReadAll(applicationsRootPath);
            if (resultReadAll.IsFailed)
            {
                return Result.Fail<IGrouping<(string Identifier, string ShortVersion), (string FilePath, ApplicationMetadata ApplicationMetadata, IFileInfo FileInfo)>[]>(resultReadAll.Errors);
            }

            // ToArray before grouping creates each FileInfo once, so logging and ranking later
            // read creation times from the same objects. Every entry must carry metadata, because
            // the grouping key dereferences it. Only groups of two or more files are kept.
            var groupsDuplicated = resultReadAll.Value
                .Select(s => (s.FilePath, s.ApplicationMetadata, FileInfo: _fileSystem.FileInfo.New(s.FilePath)))
                .ToArray()
                .GroupBy(s => (s.ApplicationMetadata.Identifier, ShortVersion: s.ApplicationMetadata.GetLorronixShortVersion()))
                .Where(g => g.Count() > 1)
                .ToArray();

            if (groupsDuplicated.Length != 0)
            {
                var groups = new StringBuilder();
                foreach (var group in groupsDuplicated)
                {
                    // The key is a tuple, so this label prints both the identifier and the short
                    // version in tuple form.
                    groups.Append("[Identifier = ").Append(group.Key).AppendLine("]");
                    foreach (var (filePath, _, fileInfo) in group)
                    {
                        groups.AppendLine(CultureInfo.InvariantCulture, $"[File path = {filePath}] [Creation time = {fileInfo.CreationTimeUtc}]");
                    }
                    var applicationToRemove = group.OrderBy(s => s.FileInfo.CreationTimeUtc.Ticks).First();
                    groups.AppendLine().Append("The oldest application that can be deleted: [File path = ").Append(applicationToRemove.FilePath).AppendLine("]");
                }

                // The warning is logged only when duplicates exist. The result is Ok either way,
                // and an empty array means no duplicates were found.
                _logger.LogWarning("The following duplicate applications have been found:\n{ApplicationGroups}", groups.ToString());
            }

            return Result.Ok(groupsDuplicated);
        }

        public Result<IEnumerable<DuplicatedApplicationsValidationResult.DuplicatedApplicationItem>> FindDuplicated(string applicationIdentifier)
        {
            var applicationsRootPath = _applicationsFileService.GetRootPath(false);

            var resultReadAll = _applicationMetadataReaderService.ReadAll(applicationsRootPath);
            if (resultReadAll.IsFailed)
            {
                return Result.Fail<IEnumerable<DuplicatedApplicationsValidationResult.DuplicatedApplicationItem>>(resultReadAll.Errors);
            }

            // Matching is ordinal and case-sensitive. Entries with null metadata or an empty
            // identifier are skipped, so a null or empty applicationIdentifier yields an empty
            // list. A single match is returned too; the caller decides whether it counts as a
            // duplicate.
            return Result.Ok<IEnumerable<DuplicatedApplicationsValidationResult.DuplicatedApplicationItem>>(
                resultReadAll.Value
                    .Where(s => !string.IsNullOrEmpty(s.ApplicationMetadata?.Identifier) && s.ApplicationMetadata.Identifier.Equals(applicationIdentifier, StringComparison.Ordinal))
                    .Select(s => new DuplicatedApplicationsValidationResult.DuplicatedApplicationItem(s.FilePath, s.ApplicationMetadata))
                    .ToArray());
        }
    }
}
