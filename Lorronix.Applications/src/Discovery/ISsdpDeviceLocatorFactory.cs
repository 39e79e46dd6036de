/*
 * Creates an Rssdp device locator for the given IP address.
 */
using Rssdp.Infrastructure;

namespace Lorronix.Applications.Discovery;

public interface ISsdpDeviceLocatorFactory
{
    ISsdpDeviceLocator Create(string ipAddress);
}
