using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Communication.Constants;

/// <summary>
/// Names for command parameters.
/// </summary>
[ExcludeFromCodeCoverage]
public static class ParameterNames
{
    /// <summary>
    /// The arena id parameter name.
    /// </summary>
    /// <remarks>Value: <c>ArenaId</c>.</remarks>
    public const string ArenaId = nameof(ArenaId);

    /// <summary>
    /// The avatar name parameter name.
    /// </summary>
    /// <remarks>Value: <c>AvatarName</c>.</remarks>
    public const string AvatarName = nameof(AvatarName);

    /// <summary>
    /// The configuration path parameter name.
    /// </summary>
    /// <remarks>Value: <c>ConfigurationPath</c>.</remarks>
    public const string ConfigurationPath = nameof(ConfigurationPath);

    /// <summary>
    /// The environment name parameter name.
    /// </summary>
    /// <remarks>Value: <c>EnvironmentName</c>.</remarks>
    public const string EnvironmentName = nameof(EnvironmentName);

    /// <summary>
    /// The communication host parameter name.
    /// </summary>
    /// <remarks>Value: <c>CommunicationHost</c>.</remarks>
    public const string CommunicationHost = nameof(CommunicationHost);

    /// <summary>
    /// The content host parameter name.
    /// </summary>
    /// <remarks>Value: <c>ContentHost</c>.</remarks>
    public const string ContentHost = nameof(ContentHost);

    /// <summary>
    /// The identity host parameter name.
    /// </summary>
    /// <remarks>Value: <c>IdentityHost</c>.</remarks>
    public const string IdentityHost = nameof(IdentityHost);

    /// <summary>
    /// The networking host parameter name.
    /// </summary>
    /// <remarks>Value: <c>NetworkingHost</c>.</remarks>
    public const string NetworkingHost = nameof(NetworkingHost);

    /// <summary>
    /// The session host parameter name.
    /// </summary>
    /// <remarks>Value: <c>SessionHost</c>.</remarks>
    public const string SessionHost = nameof(SessionHost);

    /// <summary>
    /// The invisible parameter name.
    /// </summary>
    /// <remarks>Value: <c>Invisible</c>.</remarks>
    public const string Invisible = nameof(Invisible);

    /// <summary>
    /// The locale parameter name.
    /// </summary>
    /// <remarks>Value: <c>Locale</c>.</remarks>
    public const string Locale = nameof(Locale);

    /// <summary>
    /// The machine name parameter name.
    /// </summary>
    /// <remarks>Value: <c>MachineName</c>.</remarks>
    public const string MachineName = nameof(MachineName);

    /// <summary>
    /// The props parameter name.
    /// </summary>
    /// <remarks>Value: <c>Props</c>.</remarks>
    public const string Props = nameof(Props);

    /// <summary>
    /// The room player parameter name.
    /// </summary>
    /// <remarks>Value: <c>RoomPlayer</c>.</remarks>
    public const string RoomPlayer = nameof(RoomPlayer);

    /// <summary>
    /// The session id parameter name.
    /// </summary>
    /// <remarks>Value: <c>SessionId</c>.</remarks>
    public const string SessionId = nameof(SessionId);

    /// <summary>
    /// The tracker parameter name.
    /// </summary>
    /// <remarks>Value: <c>Tracker</c>.</remarks>
    public const string Tracker = nameof(Tracker);

    /// <summary>
    /// The hand tracker parameter name.
    /// </summary>
    /// <remarks>Value: <c>HandTracker</c>.</remarks>
    public const string HandTracker = nameof(HandTracker);

    /// <summary>
    /// The user configuration path parameter name.
    /// </summary>
    /// <remarks>Value: <c>UserConfigurationPath</c>.</remarks>
    public const string UserConfigurationPath = nameof(UserConfigurationPath);

    /// <summary>
    /// The type parameter name.
    /// </summary>
    /// <remarks>Value: <c>Type</c>.</remarks>
    public const string Type = nameof(Type);

    /// <summary>
    /// The application identifier parameter name.
    /// </summary>
    /// <remarks>Value: <c>ApplicationIdentifier</c>.</remarks>
    public const string ApplicationIdentifier = nameof(ApplicationIdentifier);

    /// <summary>
    /// The application encryption key parameter name.
    /// </summary>
    /// <remarks>Value: <c>ApplicationEncryptionKey</c>.</remarks>
    public const string ApplicationEncryptionKey = nameof(ApplicationEncryptionKey);

    /// <summary>
    /// The application version parameter name.
    /// </summary>
    /// <remarks>Value: <c>ApplicationVersion</c>.</remarks>
    public const string ApplicationVersion = nameof(ApplicationVersion);

    /// <summary>
    /// The extra parameters parameter name.
    /// </summary>
    /// <remarks>Value: <c>ExtraParameters</c>.</remarks>
    public const string ExtraParameters = nameof(ExtraParameters);

    /// <summary>
    /// The server method name.
    /// </summary>
    /// <remarks>Value: <c>Query</c>.</remarks>
    public const string ServerMethodName = "Query";

    /// <summary>
    /// The client method name.
    /// </summary>
    /// <remarks>Value: <c>Query</c>.</remarks>
    public const string ClientMethodName = "Query";

    /// <summary>
    /// The enabled capabilities parameter name.
    /// </summary>
    /// <remarks>Value: <c>EnabledCapabilities</c>.</remarks>
    public const string EnabledCapabilities = nameof(EnabledCapabilities);

    /// <summary>
    /// The disabled capabilities parameter name.
    /// </summary>
    /// <remarks>Value: <c>DisabledCapabilities</c>.</remarks>
    public const string DisabledCapabilities = nameof(DisabledCapabilities);

    /// <summary>
    /// The change scene capability parameter name.
    /// </summary>
    /// <remarks>Value: <c>ChangeScene</c>.</remarks>
    public const string ChangeSceneCapability = "ChangeScene";

    /// <summary>
    /// The teleport capability parameter name.
    /// </summary>
    /// <remarks>Value: <c>Teleport</c>.</remarks>
    public const string TeleportCapability = "Teleport";

    /// <summary>
    /// The keycloak refresh token parameter name.
    /// </summary>
    /// <remarks>Value: <c>KeycloakRefreshToken</c>.</remarks>
    public const string KeycloakRefreshToken = nameof(KeycloakRefreshToken);

    /// <summary>
    /// The nextcloud user name parameter name.
    /// </summary>
    /// <remarks>Value: <c>NextcloudUserName</c>.</remarks>
    public const string NextcloudUserName = nameof(NextcloudUserName);

    /// <summary>
    /// The nextcloud app password parameter name.
    /// </summary>
    /// <remarks>Value: <c>NextcloudAppPassword</c>.</remarks>
    public const string NextcloudAppPassword = nameof(NextcloudAppPassword);
}
