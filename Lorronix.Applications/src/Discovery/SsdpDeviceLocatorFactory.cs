using Rssdp;
using Rssdp.Infrastructure;

namespace Lorronix.Applications.Discovery;

/// <summary>
/// Factory class for creating SSDP device locator
/// </summary>
internal sealed class SsdpDeviceLocatorFactory : ISsdpDeviceLocatorFactory
{
    /// <summary>
    /// Creates a new instance of the <see cref="ISsdpDeviceLocator"/> interface
    ///
    /// @param ipAddress The IP address to bind to.
    /// @return A new instance of the <see cref="ISsdpDeviceLocator"/> interface.
    /// </summary>
    public ISsdpDeviceLocator Create(string ipAddress)
    {
        // No check is made here on the address; it is passed straight to the locator.
        return new SsdpDeviceLocator(ipAddress);
    }
}
