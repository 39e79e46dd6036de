/*
 * Pings the networking service through the "NetworkingHealthCheckHttpClient" named client and the
 * URI from NetworkingHealthCheckOptions. The URI is read once, at construction.
 */
using Microsoft.Extensions.Options;

namespace Lorronix.Applications.HealthCheck;

public class NetworkingPingSender : LorronixServicePingSender
{
    public NetworkingPingSender(
        IHttpClientFactory httpClientFactory,
        IOptions<NetworkingHealthCheckOptions> healthCheckOptionsAccessor
    ) : base(
        httpClientFactory,
        "NetworkingHealthCheckHttpClient",
        healthCheckOptionsAccessor.Value.NetworkingHealthUri
    )
    {
    }
}
