/*
 * Runs an SSDP search bound to a given local IP address for devices of one type. It then fetches
 * each responder's description over HTTP. It returns host, port and friendly name for every device
 * whose description could be read. A failure to fetch one description is logged and that device is
 * dropped, so a single bad responder does not fail the whole search.
 */
using Microsoft.Extensions.Logging;
using Rssdp;
using Rssdp.Infrastructure;

namespace Lorronix.Applications.Discovery;

internal sealed class DeviceLocator : IDeviceLocator
{
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly ILogger<DeviceLocator> _logger;
    private readonly ISsdpDeviceLocatorFactory _ssdpDeviceLocatorFactory;

    public DeviceLocator(
        IHttpClientFactory httpClientFactory,
        ILogger<DeviceLocator> logger,
        ISsdpDeviceLocatorFactory ssdpDeviceLocatorFactory)
    {
        _httpClientFactory = httpClientFactory;
        _logger = logger;
        _ssdpDeviceLocatorFactory = ssdpDeviceLocatorFactory;
    }

    public async Task<IEnumerable<DeviceResult>> Search(
        string deviceTypeNamespace,
        string deviceType,
        string ipAddress,
        CancellationToken cancellationToken)
    {
        _logger.LogInformation(
            "SSDP Search: {DeviceTypeNamespace}, {DeviceType}, {IpAddress}",
            deviceTypeNamespace,
            deviceType,
            ipAddress);

        var deviceLocator = _ssdpDeviceLocatorFactory.Create(ipAddress);
        // Builds a UPnP-style device URN. For example, namespace "pfx_Staging_sfx" and type
        // "Agent" give "urn:pfx_Staging_sfx:device:Agent:1", so only responders of that type are
        // reported.
        deviceLocator.NotificationFilter = $"urn:{deviceTypeNamespace}:device:{deviceType}:1";
        _logger.LogDebug(
            "SSDP Search filter: {DeviceLocatorNotificationFilter}",
            deviceLocator.NotificationFilter);
        var results = await deviceLocator.SearchAsync(cancellationToken);
        deviceLocator.Dispose();
        var devices = new List<SsdpRootDevice>();
        foreach (var discoveredSsdpDevice in results)
        {
            try
            {
                // Descriptions are fetched one at a time, each with a client from the named
                // "DeviceLocatorHttpClient" registration.
                var deviceDescription = await discoveredSsdpDevice.GetDeviceInfo(
                    _httpClientFactory.CreateClient("DeviceLocatorHttpClient"));
                devices.Add(deviceDescription);
                _logger.LogDebug(
                    "SSDP Search Device Added: {Device}",
                    new DeviceResult(
                        deviceDescription.UrlBase?.Host,
                        deviceDescription.UrlBase?.Port,
                        deviceDescription.FriendlyName));
            }
            catch (Exception e)
            {
                _logger.LogError(
                    e,
                    "Error obtaining device info: {DescriptionLocation}",
                    discoveredSsdpDevice.DescriptionLocation);
            }
        }

        var returnData = devices.Select(d => new DeviceResult(d.UrlBase?.Host, d.UrlBase?.Port, d.FriendlyName))
            .ToArray();
        _logger.LogInformation(
            "SSDP Search Found Devices: {Devices}",
            (object)returnData);
        return returnData;
    }
}
