/*
 * Starts networking health checks by sending one ping and awaiting it, then initializing the
 * health check service and enabling it. The ping's result is discarded, so a failed ping does not
 * stop initialization or enabling.
 */
namespace Lorronix.Applications.HealthCheck;

public class NetworkingHealthCheckInitializer
{
    private readonly NetworkingHealthCheckService _healthCheckService;
    private readonly NetworkingPingSender _networkingPingSender;

    public NetworkingHealthCheckInitializer(
        NetworkingHealthCheckService healthCheckService,
        NetworkingPingSender networkingPingSender
    )
    {
        _healthCheckService = healthCheckService;
        _networkingPingSender = networkingPingSender;
    }

    public async Task Initialize(
        CancellationToken cancellationToken
    )
    {
        await _networkingPingSender.Ping(cancellationToken);
        _healthCheckService.Initialize();
        _healthCheckService.SetEnabled(true);
    }
}
