using FluentResults;

namespace Lorronix.Library.HealthCheck;

/// <summary>
/// Ping sender
/// </summary>
public interface IPingSender
{
  /// <summary>
  /// Asynchronously returns a FluentResults of ping sender result.
  /// </summary>
  /// <param name="cancellationToken">Cancellation token associated with the method execution.</param>
  /// <returns>
  /// A FluentResults of type HealthCheckStatus.
  /// </returns>
  Task<ResultBase> Ping(CancellationToken cancellationToken);
}
