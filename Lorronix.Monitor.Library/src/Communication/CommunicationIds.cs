using Lorronix.Communication.Constants;

namespace Lorronix.Monitor.Library.Communication;

/// <summary>
/// The process groups and status names the Monitor reports.
/// </summary>
internal static class CommunicationIds
{
    public const string Monitor = ProcessNames.Monitor;
    public const string NetworkingServer = nameof(NetworkingServer);
    public const string Unity = ProcessNames.Client;
    public const string Loading = StatusNames.Loading;
    public const string Loaded = StatusNames.Loaded;
    public const string Closing = StatusNames.Closing;
    public const string Closed = StatusNames.Closed;
    public const string Error = StatusNames.Error;
}

/// <summary>
/// Launch parameters that are handed to the launched process as environment variables.
/// </summary>
internal static class CommunicationMessageParameterKeys
{
    public const string KeycloakRefreshToken = ParameterNames.KeycloakRefreshToken;
    public const string NextcloudUserName = ParameterNames.NextcloudUserName;
    public const string NextcloudAppPassword = ParameterNames.NextcloudAppPassword;
}

internal static class UnityParameterKeys
{
    public const string ApplicationId = nameof(ApplicationId);
}
