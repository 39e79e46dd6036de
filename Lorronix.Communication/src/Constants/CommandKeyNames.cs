using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Communication.Constants;

/// <summary>
/// Name for command keys.
/// </summary>
[ExcludeFromCodeCoverage]
public static class CommandKeyNames
{
    /// <summary>
    /// The type key name.
    /// </summary>
    /// <remarks>Value: <c>Type</c>.</remarks>
    public const string Type = nameof(Type);

    /// <summary>
    /// The data key name.
    /// </summary>
    /// <remarks>Value: <c>Data</c>.</remarks>
    public const string Data = nameof(Data);
}
