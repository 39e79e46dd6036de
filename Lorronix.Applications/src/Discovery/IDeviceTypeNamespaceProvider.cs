/*
 * Builds a device type namespace from a given prefix and suffix.
 */
namespace Lorronix.Applications.Discovery;

public interface IDeviceTypeNamespaceProvider
{
    string GetDeviceTypeNamespace(string deviceTypeNamespacePrefix, string deviceTypeNamespaceSuffix);
}
