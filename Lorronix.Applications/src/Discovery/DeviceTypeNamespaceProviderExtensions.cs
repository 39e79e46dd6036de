/*
 * Builds a device-type namespace from a prefix and the application's version, with the version's
 * dots replaced by underscores. One method uses the major-base short version string and the other
 * uses the short version string.
 */
using Lorronix.Library.Core.Utilities;

namespace Lorronix.Applications.Discovery;

public static class DeviceTypeNamespaceProviderExtensions
{
    public static string GetDeviceTypeNamespaceWithMajorBaseShortVersion(
        this IDeviceTypeNamespaceProvider deviceTypeNamespaceProvider,
        string deviceTypeNamespacePrefix, IVersionProvider versionProvider)
    {
        // A version string "2.1", for example, is passed on as "2_1".
        var versionString = versionProvider.GetMajorBaseShortVersionString().Replace('.', '_');

        return deviceTypeNamespaceProvider.GetDeviceTypeNamespace(deviceTypeNamespacePrefix, versionString);
    }
    
    public static string GetDeviceTypeNamespaceWithShortVersion(this IDeviceTypeNamespaceProvider deviceTypeNamespaceProvider,
        string deviceTypeNamespacePrefix, IVersionProvider versionProvider)
    {
        var versionString = versionProvider.GetShortVersionString().Replace('.', '_');

        return deviceTypeNamespaceProvider.GetDeviceTypeNamespace(deviceTypeNamespacePrefix, versionString);
    }
}
