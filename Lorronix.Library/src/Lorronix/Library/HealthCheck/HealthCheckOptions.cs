/*
 * Health-check timing settings, each a nullable int marked Required. PingTimeout sets the latency
 * thresholds in DefaultServiceHealthEvaluator.
 */
using System.ComponentModel.DataAnnotations;

namespace Lorronix.Library.HealthCheck;

public class HealthCheckOptions
{
    [Required] public int? DelayBetweenPings { get; set; }

    [Required] public int? PingTimeout { get; set; }

    [Required] public int? PackageLossWindow { get; set; }
}
