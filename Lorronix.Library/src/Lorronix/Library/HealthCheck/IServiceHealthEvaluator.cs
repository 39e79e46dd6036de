namespace Lorronix.Library.HealthCheck;

/// <summary>
/// Evaluates the health of a server by calculating the average latency and package loss percentage
/// </summary>
public interface IServiceHealthEvaluator
{
  /// <summary>
  /// Calculates the average latency and package loss percentage
  /// </summary>
  /// <returns>The server's health value being; <list type="bullet">
  ///   <item>
  ///     <term>Bad</term>
  ///     <description>If there is some issue with the network or the client's usage environment.</description>
  ///   </item>
  ///   <item>
  ///     <term>Regular</term>
  ///     <description>If there isn't any unconformity with the network or usage environment, but the latency could be lower to improve the user experience.
  /// </description>
  ///   </item>
  ///   <item>
  ///     <term>Good</term>
  ///     <description>If there isn't any unconformity with the network or usage environment and the latency of the server is acceptable to use the tools
  /// (cloud benders, VR training experience).</description>
  ///   </item>
  ///   <item>
  ///     <term>Excellent</term>
  ///     <description>If there isn't any unconformity with the network or usage environment and the latency of the server is very low.</description>
  ///   </item>
  /// </list>
  /// </returns>
  ServiceHealth GetServiceHealth(float averageLatency, float packageLossPercentage);
}
