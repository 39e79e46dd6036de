/*
 * Holds status names as const strings, each equal to its field name.
 */
namespace Lorronix.Communication.Constants;

using System.Diagnostics.CodeAnalysis;

[ExcludeFromCodeCoverage]
public static class StatusNames
{
    public const string Loading = "Loading";

    public const string Loaded = "Loaded";

    public const string Closing = "Closing";

    public const string Closed = "Closed";

    /// <summary>
    /// Unlike Loaded, these two carry a Client prefix and name a lobby or a scene.
    /// </summary>
    public const string ClientLobbyLoaded = "ClientLobbyLoaded";

    public const string ClientSceneLoaded = "ClientSceneLoaded";

    public const string Error = "Error";
}
