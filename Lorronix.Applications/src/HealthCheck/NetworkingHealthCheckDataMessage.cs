/*
 * Marks health check data as networking-specific; used as the networking service's message type.
 */
using Lorronix.Library.HealthCheck;

namespace Lorronix.Applications.HealthCheck
{
    public class NetworkingHealthCheckDataMessage : HealthCheckDataMessage
    {
    }
}
