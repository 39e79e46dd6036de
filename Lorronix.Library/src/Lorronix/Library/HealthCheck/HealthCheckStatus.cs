namespace Lorronix.Library.HealthCheck;

/// <summary>
/// Health check status
/// </summary>
public enum HealthCheckStatus
{
  /// <summary>
  /// Ping completed within the allowed time.
  /// </summary>
  Success,

  PingNotSent,

  TimeoutReached,
}
