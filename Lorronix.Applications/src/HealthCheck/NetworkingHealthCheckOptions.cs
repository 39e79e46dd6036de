/*
 * Configures the URI that networking health pings target; validation requires it.
 */
using System.ComponentModel.DataAnnotations;

namespace Lorronix.Applications.HealthCheck;

public class NetworkingHealthCheckOptions
{
    [Required]
    public Uri NetworkingHealthUri { get; set; } = null!;
}
