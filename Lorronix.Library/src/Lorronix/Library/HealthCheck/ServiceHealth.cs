namespace Lorronix.Library.HealthCheck;

/// <summary>
/// Service health
/// </summary>
public enum ServiceHealth
{
  /// <summary>
  /// No health report yet.
  /// </summary>
  Unknown = -1,

  /// <summary>
  /// Ordered from worst to best, so comparisons follow the numeric order.
  /// </summary>
  Bad,

  Regular,

  Good,

  Excellent,
}
