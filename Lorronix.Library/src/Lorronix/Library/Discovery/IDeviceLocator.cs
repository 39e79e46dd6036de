/*
 * Contract for searching the network for devices of a namespace and type.
 */
namespace Lorronix.Library.Discovery;

public interface IDeviceLocator
{
    Task<IEnumerable<DeviceResult>> Search(string deviceTypeNamespace, string deviceType, string? ipAddress);
}
