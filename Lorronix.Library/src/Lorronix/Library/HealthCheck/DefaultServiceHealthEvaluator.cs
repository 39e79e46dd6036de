/*
 * Rates a service as Excellent, Good, Regular or Bad from average latency and packet loss. The
 * latency thresholds are fixed at construction as fractions of the configured ping timeout, while
 * the loss bounds are constants.
 */
using Microsoft.Extensions.Options;

namespace Lorronix.Library.HealthCheck;

public class DefaultServiceHealthEvaluator : IServiceHealthEvaluator
{
    private const float ExcellentQualityLatencyPercentage = 0.33f;
    private const float GoodQualityLatencyPercentage = 0.66f;
    private const float RegularQualityLatencyPercentage = 1f;
    private const float AcceptablePackageLossPercentage = 0.01f;
    private const float RegularPackageLossPercentage = 0.03f;
    private const float UnacceptablePackageLossPercentage = 0.05f;

    public DefaultServiceHealthEvaluator(IOptions<HealthCheckOptions> healthCheckOptionsAccessor)
    {
        // Reading Value throws if PingTimeout is unset. With a timeout of 1000 the thresholds
        // become 330, 660 and 1000.
        int pingTimeout = healthCheckOptionsAccessor.Value.PingTimeout!.Value;

        ExcellentQualityLatencyThreshold = pingTimeout * ExcellentQualityLatencyPercentage;
        GoodQualityLatencyThreshold = pingTimeout * GoodQualityLatencyPercentage;
        RegularQualityLatencyThreshold = pingTimeout * RegularQualityLatencyPercentage;
    }

    private float ExcellentQualityLatencyThreshold { get; }
    private float GoodQualityLatencyThreshold { get; }
    private float RegularQualityLatencyThreshold { get; }

    /// <summary>
    /// The checks run from the worst bound to the best and return at the first match, and loss is
    /// compared as a fraction. Example with timeout 1000: loss 0.02 and latency 500 miss Excellent
    /// and Good because the loss is not below 0.01, so the result is Regular.
    /// </summary>
    public ServiceHealth GetServiceHealth(float averageLatency, float packageLossPercentage)
    {
        if (packageLossPercentage >= UnacceptablePackageLossPercentage)
        {
            return ServiceHealth.Bad;
        }

        if (packageLossPercentage < AcceptablePackageLossPercentage &&
            averageLatency < ExcellentQualityLatencyThreshold)
        {
            return ServiceHealth.Excellent;
        }

        if (packageLossPercentage < AcceptablePackageLossPercentage && averageLatency < GoodQualityLatencyThreshold)
        {
            return ServiceHealth.Good;
        }

        if (packageLossPercentage < RegularPackageLossPercentage &&
            averageLatency < RegularQualityLatencyThreshold)
        {
            return ServiceHealth.Regular;
        }

        return ServiceHealth.Bad;
    }
}
