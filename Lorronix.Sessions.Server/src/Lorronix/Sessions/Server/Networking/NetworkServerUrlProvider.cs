/*
 * Picks a networking server URL for a client version from live configuration. It uses the first
 * version entry whose non-empty version is a prefix of the client version. Within that entry it
 * takes the first server list whose transport equals the entry's transport. If that gives no URLs,
 * the entry with an empty version serves as the default. One URL is then chosen at random, or null
 * is returned when no list has any.
 */
using Microsoft.Extensions.Options;
using Lorronix.Library.Services.Sessions;
using Lorronix.Sessions.Server.Configuration;

namespace Lorronix.Sessions.Server.Networking;

internal sealed class NetworkServerUrlProvider : INetworkServerUrlProvider
{

    /// <summary>
    /// A monitor is used instead of a snapshot, so CurrentValue reflects configuration reloads on
    /// each call.
    /// </summary>
    private readonly IOptionsMonitor<NetworkingHostConfiguration> _networkingHostConfigurationAccessor;
    private readonly ILogger<NetworkServerUrlProvider> _logger;

    public NetworkServerUrlProvider(
        IOptionsMonitor<NetworkingHostConfiguration> networkingHostConfigurationAccessor,
        ILogger<NetworkServerUrlProvider> logger)
    {
        _networkingHostConfigurationAccessor = networkingHostConfigurationAccessor;
        _logger = logger;
    }

    public Uri? Get(string lorronixVersion)
    {
        var networkingUrls = GetNetworkingServerListByVersion(lorronixVersion);
        return GetNetworkingServer(networkingUrls);
    }

    internal IEnumerable<Uri> GetNetworkingServerListByVersion(string lorronixVersion)
    {
        // The prefix match is ordinal and depends on entry order: with entries "1" and "1.2" in
        // that order, version "1.2.3" picks "1". Entries with an empty version are skipped here
        // because they act as the default.
        var serverVersionDefinition = _networkingHostConfigurationAccessor.CurrentValue.Versions.FirstOrDefault(s => !string.IsNullOrEmpty(s.Version) && lorronixVersion.StartsWith(s.Version, StringComparison.Ordinal));
        IEnumerable<Uri> servers = Array.Empty<Uri>();
        if (serverVersionDefinition is not null)
        {
            // Only the first server list whose transport matches is used, even if later lists
            // share the same transport.
            var serverDefinition = serverVersionDefinition.Servers.FirstOrDefault(s => !string.IsNullOrEmpty(s.Transport) && s.Transport.Equals(serverVersionDefinition.Transport, StringComparison.Ordinal));
            if (serverDefinition is not null)
            {
                servers = serverDefinition.Urls;
            }
            else
            {
                _logger.LogInformation("No servers found in version {Version} for specific transport: {Transport}.", lorronixVersion, serverVersionDefinition.Transport);
            }
        }
        // A matched entry whose URL list is empty also falls back to the default.
        if(!servers.Any())
        {
            servers = GetDefaultNetworkingServerUrls();
            _logger.LogInformation("Default version servers found: {Servers}.", servers);
        }

        _logger.LogInformation("List of servers found for this version: {Servers}.", servers);
        return servers;
    }

    internal IEnumerable<Uri> GetDefaultNetworkingServerUrls()
    {
        IEnumerable<Uri> servers = Array.Empty<Uri>();
        // The first entry with a null or empty version is the default. When it is missing or has
        // no list with a matching transport, an empty sequence is returned and an error is logged.
        var defaultServerVersionDefinition = _networkingHostConfigurationAccessor.CurrentValue.Versions.FirstOrDefault(s => string.IsNullOrEmpty(s.Version));
        if (defaultServerVersionDefinition is not null)
        {
            var serverDefinition = defaultServerVersionDefinition.Servers.FirstOrDefault(s => !string.IsNullOrEmpty(s.Transport) && s.Transport.Equals(defaultServerVersionDefinition.Transport, StringComparison.Ordinal));
            if (serverDefinition is not null)
            {
                servers = serverDefinition.Urls;
            }
            else
            {
                _logger.LogError("No default server definition found with transport: {Transport}", defaultServerVersionDefinition.Transport);
            }
        }
        else
        {
            _logger.LogError("No default server version definition found with no version assigned");
        }
        return servers;
    }

    /// <summary>
    /// Returns null when there are no candidates; otherwise it returns one URL picked at random.
    /// </summary>
    private Uri? GetNetworkingServer(IEnumerable<Uri> serverUrls)
    {
        if (serverUrls.Any())
        {
            var pickedServer = serverUrls.GetRandom();
            _logger.LogInformation("Networking server {Server} selected by random from server list: {Servers}", pickedServer, serverUrls);
            return pickedServer;
        }
        return null;
    }
}
