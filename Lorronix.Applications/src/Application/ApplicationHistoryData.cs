/*
 * Pairs an application identifier with a version and compares such pairs by value, so two
 * separately built entries with the same identifier and version count as equal.
 */
namespace Lorronix.Applications.Application;

public class ApplicationHistoryData
{
    public string Identifier { get; }

    public Version Version { get; }

    public ApplicationHistoryData(string identifier, Version version)
    {
        Identifier = identifier;
        Version = version;
    }

    public override bool Equals(object? obj)
    {
        if (obj is null)
        {
            return false;
        }

        if (obj is ApplicationHistoryData applicationHistoryData)
        {
            // Null and empty identifiers count as the same, so (null, 1.0) equals ("", 1.0);
            // otherwise the match is ordinal and case-sensitive, so "App" differs from "app".
            var identifierAreEqual = ((string.IsNullOrEmpty(Identifier) && string.IsNullOrEmpty(applicationHistoryData.Identifier)) || (Identifier?.Equals(applicationHistoryData.Identifier, StringComparison.Ordinal) ?? false));
            // Version's == operator compares by value and treats two null versions as equal.
            var versionAreEqual = Version == applicationHistoryData.Version;

            return identifierAreEqual && versionAreEqual;
        }
        else
        {
            return false;
        }
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(Identifier, Version);
    }
}
