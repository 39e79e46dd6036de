namespace Lorronix.Library.HealthCheck;

/// <summary>
/// Service health
/// </summary>
public enum ServiceHealth
{
  /// <summary>
  /// Ordered from worst to best, so comparisons follow the numeric order.
  /// </summary>
  Bad,

  Regular,

  Good,

  Excellent,
}
