/*
 * Describes the outcome of a duplicate scan: the inherited Success flag plus the groups of files
 * that share an identifier and short version.
 */
namespace Lorronix.Library.Services.Applications.Validation
{
    using System.Collections.Generic;
    using Lorronix.Metadata.Applications;

    public class DuplicatedApplicationsValidationResult : ApplicationsValidationResult
    {
        public IEnumerable<DuplicatedApplicationGroup> Groups { get; set; }

        public DuplicatedApplicationsValidationResult(bool success, IEnumerable<DuplicatedApplicationGroup> groups) : base(success)
        {
            Groups = groups;
        }

        /// <summary>
        /// Pairs a file path with the metadata read from that file; both are fixed at construction.
        /// </summary>
        public class DuplicatedApplicationItem
        {
            public string FilePath { get; }

            public ApplicationMetadata ApplicationMetadata { get; }

            public DuplicatedApplicationItem(string filePath, ApplicationMetadata applicationMetadata)
            {
                FilePath = filePath;
                ApplicationMetadata = applicationMetadata;
            }
        }

        public class DuplicatedApplicationGroup
        {
            public string Identifier { get; set; }

            public string ShortVersion { get; set; }

            public IEnumerable<DuplicatedApplicationItem> Applications { get; set; }

            /// <summary>
            /// The validation service sets this to the earliest-created file, the same instance as
            /// the matching entry in Applications. BackupOldDuplicatedApplications does not read it
            /// and ranks by last write time instead.
            /// </summary>
            public DuplicatedApplicationItem ApplicationToRemove { get; set; }

            public DuplicatedApplicationGroup(string identifier, string shortVersion, IEnumerable<DuplicatedApplicationItem> applications, DuplicatedApplicationItem applicationToRemove)
            {
                Identifier = identifier;
                ShortVersion = shortVersion;
                Applications = applications;
                ApplicationToRemove = applicationToRemove;
            }
        }
    }
}
