/*
 * Exposes the current health state of the networking service.
 */
using Lorronix.Library.HealthCheck;

namespace Lorronix.Applications.HealthCheck;

public interface INetworkingServiceHealthProvider
{
    ServiceHealth ServiceHealth { get; }
}
