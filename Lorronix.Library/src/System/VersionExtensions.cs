/*
 * Reduces a version to its major number with minor zero: 3.7.2 becomes 3.0.
 */
namespace System;
public static class VersionExtensions
{
    public static Version GetMajorBaseShortVersion(this Version version)
        => new(version.Major, 0);
}
