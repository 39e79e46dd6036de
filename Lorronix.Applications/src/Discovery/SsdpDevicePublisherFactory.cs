using Rssdp;
using Rssdp.Infrastructure;

namespace Lorronix.Applications.Discovery;

/// <summary>
/// Factory class for creating instances of <see cref="SsdpDevicePublisher"/>.
/// </summary>
internal sealed class SsdpDevicePublisherFactory : ISsdpDevicePublisherFactory
{
    /// <summary>
    /// Creates a new <see cref="SsdpDevicePublisher"/> instance.
    /// </summary>
    /// <param name="ssdpCommunicationsServer">The <see cref="ISsdpCommunicationsServer"/> instance to use for SSDP communication.</param>
    /// <returns>A new <see cref="SsdpDevicePublisher"/> instance.</returns>
    public ISsdpDevicePublisher Create(ISsdpCommunicationsServer ssdpCommunicationsServer)
    {
        return new SsdpDevicePublisher(ssdpCommunicationsServer);
    }
}
