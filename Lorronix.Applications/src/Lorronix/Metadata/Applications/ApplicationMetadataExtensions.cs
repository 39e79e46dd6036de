/*
 * Keeps a run mode if it has no target application or if its target equals applicationId in an
 * ordinal, case-sensitive comparison. A null RunModes list yields an empty array.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lorronix.Metadata.Applications;

public static partial class ApplicationMetadataExtensions
{
    extension(ApplicationMetadata applicationMetadata)
    {
        public IEnumerable<ApplicationRunMode> ResolveRunModes(string applicationId)
        {
            return applicationMetadata.RunModes?.Where(r => r.TargetApplication?.Equals(applicationId, StringComparison.Ordinal) ?? true).ToArray() ?? [];
        }
    }
}
