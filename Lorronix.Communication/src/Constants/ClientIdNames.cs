using System.Collections.Generic;

namespace Lorronix.Communication.Constants;

/// <summary>
/// Names for clients.
/// </summary>
public static class ClientIdNames
{
    /// <summary>
    /// Control Panel client.
    /// </summary>
    public const string ControlPanel = nameof(ControlPanel);

    /// <summary>
    /// Diagnostics client.
    /// </summary>
    public const string Diagnostics = nameof(Diagnostics);

    /// <summary>
    /// Monitor client.
    /// </summary>
    public const string Monitor = nameof(Monitor);

    /// <summary>
    /// Player client.
    /// </summary>
    public const string Player = nameof(Player);

    /// <summary>
    /// Unity client.
    /// </summary>
    public const string Unity = nameof(Unity);

    /// <summary>
    /// Unreal client.
    /// </summary>
    public const string Unreal = nameof(Unreal);

    /// <summary>
    /// Only Unity and Unreal count as clients here, so IsClient returns false for ControlPanel,
    /// Diagnostics, Monitor and Player. The match is ordinal and case-sensitive, and a null
    /// clientId returns false. GetClients hands out this list itself, so a caller that casts it
    /// back to a list could change it.
    /// </summary>
    static readonly List<string> s_clientIds =
    [
        Unity,
        Unreal,
    ];

    /// <summary>
    /// Gets the clients.
    /// </summary>
    /// <returns>The clients.</returns>
    public static IEnumerable<string> GetClients() => s_clientIds;

    /// <summary>
    /// Gets if a client is client.
    /// </summary>
    /// <param name="clientId">A client identifier.</param>
    /// <returns>
    /// <c>true</c> if client is client, otherwise <c>false</c>.
    /// </returns>
    public static bool IsClient(string clientId) => s_clientIds.Contains(clientId);
}
