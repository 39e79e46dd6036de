/*
 * Holds application metadata by identifier in memory, with case-sensitive ordinal keys;
 * registering an identifier again replaces its earlier entry.
 */
using Lorronix.Metadata.Applications;

namespace Lorronix.Monitor.Library.Applications;

internal sealed class ApplicationMap : IApplicationMap
{
    private readonly Dictionary<string, ApplicationMetadata> _applicationsMap =
        new Dictionary<string, ApplicationMetadata>(StringComparer.Ordinal);

    public void Register(string identifier, ApplicationMetadata applicationMetadata)
    {
        _applicationsMap[identifier] = applicationMetadata;
    }

    public ApplicationMetadata Resolve(string identifier)
    {
        // Throws KeyNotFoundException for an identifier that has never been registered.
        return _applicationsMap[identifier];
    }
}
