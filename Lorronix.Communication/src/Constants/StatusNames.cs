using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Communication.Constants;

/// <summary>
/// Names for statuses.
/// </summary>
[ExcludeFromCodeCoverage]
public static class StatusNames
{
    /// <summary>
    /// The loading status name.
    /// </summary>
    /// <remarks>Value: <c>Loading</c>.</remarks>
    public const string Loading = nameof(Loading);

    /// <summary>
    /// The loaded status name.
    /// </summary>
    /// <remarks>Value: <c>Loaded</c>.</remarks>
    public const string Loaded = nameof(Loaded);

    /// <summary>
    /// The closing status name.
    /// </summary>
    /// <remarks>Value: <c>Closing</c>.</remarks>
    public const string Closing = nameof(Closing);

    /// <summary>
    /// The closed status name.
    /// </summary>
    /// <remarks>Value: <c>Closed</c>.</remarks>
    public const string Closed = nameof(Closed);

    /// <summary>
    /// The client lobby loaded status name.
    /// </summary>
    /// <remarks>Value: <c>ClientLobbyLoaded</c>.</remarks>
    public const string ClientLobbyLoaded = nameof(ClientLobbyLoaded);

    /// <summary>
    /// The client scene loaded status name.
    /// </summary>
    /// <remarks>Value: <c>ClientSceneLoaded</c>.</remarks>
    public const string ClientSceneLoaded = nameof(ClientSceneLoaded);

    /// <summary>
    /// The error status name.
    /// </summary>
    /// <remarks>Value: <c>Error</c>.</remarks>
    public const string Error = nameof(Error);
}
