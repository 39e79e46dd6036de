/*
 * Base carrier for one health sample: the averaged ping, the loss share and the resulting rating.
 */
namespace Lorronix.Library.HealthCheck;

public abstract class HealthCheckDataMessage
{
    public float AveragePing { get; set; }

    public float PackageLossPercentage { get; set; }

    public ServiceHealth ServiceHealth { get; set; }
}
