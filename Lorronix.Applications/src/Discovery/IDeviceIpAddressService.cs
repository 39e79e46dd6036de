/*
 * Gets, sets and lists candidate local IP addresses for the device.
 */
namespace Lorronix.Applications.Discovery;

public interface IDeviceIpAddressService
{
    string GetLocalIpAddress();

    void SetLocalIpAddress(string ipAddress);

    IEnumerable<string> FindSuitableIpAddresses();
}
