using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Monitor.Library;

[ExcludeFromCodeCoverage]
public static partial class Constants
{
    /// <summary>
    ///     The http client name used for the applications operations.
    /// </summary>
    public const string ApplicationsHttpClientName = "ApplicationsClient";

    /// <summary>
    ///     The http client name used for the equipment operations.
    /// </summary>
    public const string EquipmentsHttpClientName = "EquipmentsClient";

    /// <summary>
    ///     The http client name used for the updates operations.
    /// </summary>
    public const string MonitorUpdatesHttpClientName = "MonitorUpdatesClient";

    /// <summary>
    ///     The http client name used for the notifications operations.
    /// </summary>
    public const string NotificationsHttpClientName = "NotificationsClient";

    /// <summary>
    ///     The http client name used for the room players operations.
    /// </summary>
    public const string RoomPlayerScenesHttpClientName = "RoomPlayerScenesHttpClient";

    /// <summary>
    ///     The http client name used for the communication account operations.
    /// </summary>
    public const string AccountHttpClientName = "AccountHttpClient";

    /// <summary>
    ///     The http client name used for the monitor hub client.
    /// </summary>
    public const string MonitorHubClientName = "MonitorHubClient";
}
