/*
 * Creates an Rssdp device publisher over a given SSDP communications server.
 */
using Rssdp.Infrastructure;

namespace Lorronix.Applications.Discovery;

public interface ISsdpDevicePublisherFactory
{
    ISsdpDevicePublisher Create(ISsdpCommunicationsServer ssdpCommunicationsServer);
}
