/*
 * Chooses IPv4 addresses for device discovery from the machine's network interfaces. An interface
 * that is up and has at least one gateway yields at most one non-loopback IPv4 address.
 * FindSuitableIpAddresses collects one address per such interface. GetLocalIpAddress caches the
 * first one found, unless SetLocalIpAddress has already supplied a value.
 */
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Lorronix.Applications.Discovery;

internal sealed class DeviceIpAddressService : IDeviceIpAddressService
{
    /// <summary>
    /// Cached local address; null or empty means the next GetLocalIpAddress call scans the
    /// interfaces again.
    /// </summary>
    private string? _localIpAddress;

    public IEnumerable<string> FindSuitableIpAddresses()
    {
        var addresses = new List<string>();
        var networks = NetworkInterface.GetAllNetworkInterfaces();

        foreach (var network in networks)
        {
            var address = FindMostSuitableAddress(network);
            if (!string.IsNullOrEmpty(address))
            {
                addresses.Add(address);
            }
        }

        return addresses;
    }

    private static string FindMostSuitableAddress(NetworkInterface network)
    {
        const AddressFamily family = AddressFamily.InterNetwork;

        if (network.OperationalStatus != OperationalStatus.Up)
        {
            return string.Empty;
        }

        var properties = network.GetIPProperties();
        if (properties.GatewayAddresses.Count == 0)
        {
            return string.Empty;
        }

        var isWindows = OperatingSystem.IsWindows();

        UnicastIPAddressInformation? match = null;
        foreach (var address in properties.UnicastAddresses)
        {
            if (address.Address.AddressFamily != family)
            {
                continue;
            }

            if (IPAddress.IsLoopback(address.Address))
            {
                continue;
            }

            // On Windows a DHCP-assigned, DNS-eligible address replaces any earlier pick, and a
            // later such address replaces that one. Otherwise ??= keeps the first IPv4
            // non-loopback address seen.
            if (isWindows &&
                address is { IsDnsEligible: true, PrefixOrigin: PrefixOrigin.Dhcp })
            {
                match = address;
            }
            else
            {
                match ??= address;
            }
        }

        return match?.Address.ToString() ?? null!;
    }

    public string GetLocalIpAddress()
    {
        // An empty string counts as unset, so SetLocalIpAddress("") forces a fresh scan on the
        // next call.
        if (string.IsNullOrEmpty(_localIpAddress))
        {
            _localIpAddress = GetFirstSuitableAddress();
        }

        return _localIpAddress;
    }

    private static string GetFirstSuitableAddress()
    {
        string address = null;
        var networks = NetworkInterface.GetAllNetworkInterfaces();
        foreach (var network in networks)
        {
            address = FindMostSuitableAddress(network);
            if (!string.IsNullOrEmpty(address))
            {
                break;
            }
        }

        return address;
    }

    public void SetLocalIpAddress(string ipAddress)
    {
        _localIpAddress = ipAddress;
    }
}
