/*
 * Runs an SSDP search for root devices of a given type, optionally bound to one local IP address.
 * Each answer becomes a DeviceResult with host, port and friendly name. The search filter is built
 * from the namespace and type, and details are then requested from each hit one by one. A hit
 * whose request fails is logged, and one that is not a root device is dropped, without stopping
 * the rest.
 */
using System.Linq;
using System.Net.Sockets;

using Microsoft.Extensions.Logging;

using Rssdp;
using Rssdp.Infrastructure;

namespace Lorronix.Library.Discovery;

internal sealed class DeviceLocator : IDeviceLocator
{
    private readonly ILogger<DeviceLocator> _logger;

    public DeviceLocator(ILogger<DeviceLocator> logger)
    {
        _logger = logger;
    }

    public async Task<IEnumerable<DeviceResult>> Search(string deviceTypeNamespace, string deviceType, string? ipAddress)
    {
        _logger.LogInformation("SSDP Search: {DeviceTypeNamespace}, {DeviceType}, {IpAddress}", deviceTypeNamespace, deviceType, ipAddress);

        IEnumerable<DiscoveredSsdpDevice> devicesFound;
        // The locator is disposed as soon as the search returns, before device details are
        // requested.
        using (SsdpDeviceLocator deviceLocator = new(ipAddress))
        {
            // Example: namespace "ns" and type "Server" give "urn:ns:device:Server:1", so only
            // version 1 of that type matches.
            deviceLocator.NotificationFilter = $"urn:{deviceTypeNamespace}:device:{deviceType}:1";
            _logger.LogInformation("SSDP Search filter: {DeviceLocatorNotificationFilter}", deviceLocator.NotificationFilter);

            devicesFound = await deviceLocator.SearchAsync();
        }

        ICollection<SsdpRootDevice> devices = new List<SsdpRootDevice>();
        foreach (DiscoveredSsdpDevice discoveredSsdpDevice in devicesFound)
        {
            try
            {
                var deviceInfo = await discoveredSsdpDevice.GetDeviceInfo();
                if (deviceInfo is not SsdpRootDevice device) continue;

                devices.Add(device);
                _logger.LogInformation("SSDP Search Device Added: {Device}", new DeviceResult(device.UrlBase.Host, device.UrlBase.Port, device.FriendlyName));
            }
            catch (Exception exception)
            {
                // The failure is logged and the loop moves on, so one unreachable device does not
                // lose the others.
                _logger.LogError(exception, "Error obtaining device info: {DescriptionLocation}", discoveredSsdpDevice.DescriptionLocation);
            }
        }

        DeviceResult[] foundDevices = devices.Select(d => new DeviceResult(d.UrlBase.Host, d.UrlBase.Port, d.FriendlyName)).ToArray();
        _logger.LogInformation("SSDP Search Found Devices: {Devices}", string.Join(',', foundDevices.ToList()));

        return foundDevices;
    }
}
