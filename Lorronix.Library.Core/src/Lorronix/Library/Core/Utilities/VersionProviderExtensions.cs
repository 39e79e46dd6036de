namespace Lorronix.Library.Core.Utilities;

public static class VersionProviderExtensions
{
    /// <summary>Major and minor parts only, e.g. 3.2.1.0 gives 3.2.</summary>
    public static Version GetShortVersion(this IVersionProvider versionProvider)
    {
        var version = versionProvider.GetVersion();
        return new Version(version.Major, version.Minor);
    }

    public static string GetShortVersionString(this IVersionProvider versionProvider)
        => versionProvider.GetShortVersion().ToString();

    /// <summary>Major part with a zero minor, e.g. 3.2.1.0 gives 3.0.</summary>
    public static string GetMajorBaseShortVersionString(this IVersionProvider versionProvider)
        => new Version(versionProvider.GetVersion().Major, 0).ToString();
}
