/*
 * Picks IPv4 addresses of this machine's network interfaces for discovery. It caches the first
 * suitable one in a static field that callers can read or overwrite. An interface counts only if
 * it is up and has at least one gateway. Among its non-loopback IPv4 addresses, a DNS-eligible
 * DHCP address is preferred on Windows; otherwise the first one found is kept. It also derives a
 * device type namespace that carries the environment name as a suffix outside production.
 */
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using OperatingSystem = System.OperatingSystem;

namespace Lorronix.Library.Discovery;

public static class DeviceHelper
{
    /// <summary>
    /// Cached address shared by all callers. Null or empty means the next read looks it up again.
    /// </summary>
    private static string? s_localIpAddress;

    /// <summary>
    /// Example: namespace "ns" with environment "Staging" gives "ns_Staging", unless isProduction
    /// is true, which keeps "ns".
    /// </summary>
    public static string GetDeviceTypeNamespace(string environmentName, string deviceTypeNamespace, bool isProduction) =>
        isProduction ? deviceTypeNamespace : deviceTypeNamespace + "_" + environmentName;

    public static string? GetLocalIpAddress()
    {
        // An empty result is not treated as found, so each call retries the lookup until an
        // address is found or set.
        if (string.IsNullOrEmpty(s_localIpAddress))
            s_localIpAddress = GetFirstSuitableAddress();
        return s_localIpAddress;
    }

    public static void SetLocalIpAddress(string? ipAddress)
    {
        s_localIpAddress = ipAddress;
    }

    [ExcludeFromCodeCoverage]
    public static IEnumerable<string?> FindSuitableIpAddresses()
    {
        List<string?> result = new();

        foreach (NetworkInterface network in NetworkInterface.GetAllNetworkInterfaces())
        {
            string? address = FindMostSuitableAddress(network);
            if (!string.IsNullOrEmpty(address))
                result.Add(address);
        }

        return result;
    }

    [ExcludeFromCodeCoverage]
    private static string? GetFirstSuitableAddress()
    {
        string? address = default;

        foreach (NetworkInterface network in NetworkInterface.GetAllNetworkInterfaces())
        {
            // Stops at the first interface, in enumeration order, that yields a non-empty address.
            // If none does, the last interface's empty or null result is returned.
            address = FindMostSuitableAddress(network);
            if (!string.IsNullOrEmpty(address)) break;
        }

        return address;
    }

    /// <summary>
    /// Returns empty for a down or gateway-less interface and null when no usable IPv4 address
    /// exists. Callers treat both the same through IsNullOrEmpty.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private static string? FindMostSuitableAddress(NetworkInterface network)
    {
        // Discard inactive Networks (disabled/cable unplugged/etc...)
        if (network.OperationalStatus != OperationalStatus.Up) return string.Empty;

        IPInterfaceProperties networkProperties = network.GetIPProperties();
        // Discard Networks WITHOUT gateways
        if (networkProperties.GatewayAddresses.Count < 1) return string.Empty;

        bool isWindows = OperatingSystem.IsWindows();

        // A later DNS-eligible DHCP address replaces an earlier pick, so the last such one wins.
        // Otherwise the first IPv4 address stays.
        UnicastIPAddressInformation? bestAddress = default;

        foreach (UnicastIPAddressInformation unicastAddress in networkProperties.UnicastAddresses)
        {
            // Only IPv4, non-loopback addresses are considered; IPv6 entries are skipped.
            if (unicastAddress.Address.AddressFamily != AddressFamily.InterNetwork ||
                IPAddress.IsLoopback(unicastAddress.Address))
            {
                continue;
            }

            // IsDnsEligible and PrefixOrigin properties are only available on Windows
            if (isWindows && unicastAddress is { IsDnsEligible: true, PrefixOrigin: PrefixOrigin.Dhcp })
                bestAddress = unicastAddress; // The best IP Address possible
            else
                bestAddress ??= unicastAddress; // the second best IP Address possible. (Or the first one but it's the only one, it will assign this one)
        }

        // Discard if no ip address is valid
        if (bestAddress == null) return default;

        return bestAddress.Address.ToString();
    }
}
