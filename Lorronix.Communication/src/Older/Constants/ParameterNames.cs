/*
 * Holds parameter and key names as const strings, copied into every assembly that uses them. Most
 * values match their field names. The exceptions are the two method names and the two capability
 * names.
 */
namespace Lorronix.Communication.Constants;

using System.Diagnostics.CodeAnalysis;

[ExcludeFromCodeCoverage]
public static class ParameterNames
{
    public const string ArenaId = "ArenaId";

    public const string AvatarName = "AvatarName";

    public const string ConfigurationPath = "ConfigurationPath";

    public const string EnvironmentName = "EnvironmentName";

    public const string CommunicationHost = "CommunicationHost";

    public const string ContentHost = "ContentHost";

    public const string IdentityHost = "IdentityHost";

    public const string NetworkingHost = "NetworkingHost";

    public const string SessionHost = "SessionHost";

    public const string Invisible = "Invisible";

    public const string Locale = "Locale";

    public const string MachineName = "MachineName";

    public const string Props = "Props";

    public const string RoomPlayer = "RoomPlayer";

    public const string SessionId = "SessionId";

    public const string Tracker = "Tracker";

    public const string HandTracker = "HandTracker";

    public const string UserConfigurationPath = "UserConfigurationPath";

    /// <summary>
    /// Same string as CommandKeyNames.Type, so the two constants compare equal.
    /// </summary>
    public const string Type = "Type";

    public const string ApplicationId = "ApplicationId";

    public const string ExtraParameters = "ExtraParameters";

    public const string NetworkingPort = "NetworkingPort";

    /// <summary>
    /// Holds the same "Query" string as ClientMethodName; changing only one makes the two differ.
    /// </summary>
    public const string ServerMethodName = "Query";

    public const string ClientMethodName = "Query";

    public const string EnabledCapabilities = "EnabledCapabilities";

    public const string DisabledCapabilities = "DisabledCapabilities";

    /// <summary>
    /// Capability values drop the field's Capability suffix: this field holds "ChangeScene", and
    /// TeleportCapability holds "Teleport".
    /// </summary>
    public const string ChangeSceneCapability = "ChangeScene";

    public const string TeleportCapability = "Teleport";

    public const string KeycloakRefreshToken = "KeycloakRefreshToken";

    public const string NextcloudUserName = "NextcloudUserName";

    public const string NextcloudAppPassword = "NextcloudAppPassword";
}
