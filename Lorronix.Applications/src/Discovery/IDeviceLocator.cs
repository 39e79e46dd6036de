/*
 * Searches, from a given IP address, for devices of a namespaced device type.
 */
namespace Lorronix.Applications.Discovery;

public interface IDeviceLocator
{
    Task<IEnumerable<DeviceResult>> Search(string deviceTypeNamespace, string deviceType, string ipAddress, CancellationToken cancellationToken);
}
