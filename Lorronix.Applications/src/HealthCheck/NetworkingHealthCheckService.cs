/*
 * Specializes the generic health check service for networking by combining the networking ping
 * sender, the networking data message type and the default health evaluator. The constructor only
 * forwards its dependencies to the base, reordering the ping sender and evaluator to match the
 * base signature. The explicit interface property exposes the base's ServiceHealth through
 * INetworkingServiceHealthProvider.
 */
using CommunityToolkit.Mvvm.Messaging;

using Microsoft.Extensions.Options;

using Lorronix.Library.HealthCheck;

namespace Lorronix.Applications.HealthCheck;

public class NetworkingHealthCheckService
    : HealthCheckService<NetworkingPingSender, NetworkingHealthCheckDataMessage, DefaultServiceHealthEvaluator>,
        INetworkingServiceHealthProvider
{
    public NetworkingHealthCheckService(
        IMessenger messenger,
        DefaultServiceHealthEvaluator healthCriteria,
        TimeProvider timeProvider,
        NetworkingPingSender pingSender,
        IOptions<HealthCheckOptions> healthCheckOptionsAccessor
    ) : base(
        messenger,
        timeProvider,
        pingSender,
        healthCriteria,
        healthCheckOptionsAccessor
    )
    {
    }

    ServiceHealth INetworkingServiceHealthProvider.ServiceHealth
    {
        get => ServiceHealth;
    }
}
