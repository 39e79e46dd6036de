using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Communication.Constants;

/// <summary>
/// Names for processes.
/// </summary>
[ExcludeFromCodeCoverage]
public static class ProcessNames
{
    /// <summary>
    /// The monitor process name.
    /// </summary>
    /// <remarks>Value: <c>Monitor</c>.</remarks>
    public const string Monitor = nameof(Monitor);

    /// <summary>
    /// The client process name.
    /// </summary>
    /// <remarks>Value: <c>Unity</c>.</remarks>
    public const string Client = "Unity";
}
