using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Monitor.Library;

/// <summary>
/// Values come from nameof, so renaming a member also changes the region name string.
/// </summary>
[ExcludeFromCodeCoverage]
public static class RegionNames
{
    /// <summary>
    ///     Defines where the content will be displayed normally.
    /// </summary>
    public const string MainRegion = nameof(MainRegion);

    /// <summary>
    ///     Defines where to display a view when a task is executing.
    /// </summary>
    public const string BusyRegion = nameof(BusyRegion);
}
