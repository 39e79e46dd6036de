using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Library;

/// <summary>
/// Contains constant data.
/// </summary>
[ExcludeFromCodeCoverage]
public static class Constants
{
  /// <summary>
  /// Constant value for headset tracker
  /// </summary>
  public const int OpenXrTracker = 0;

  /// <summary>
  /// Constant value for Nmerso tracker
  /// </summary>
  public const int NMersoTracker = 1;

  /// <summary>
  /// Constant value for custom tracker
  /// </summary>
  public const int CustomTracker = -1;

  /// <summary>
  /// Constant value for openxr hand tracker
  /// </summary>
  public const int OpenXrHandTracker = 0;

  /// <summary>
  /// Constant value for none tracker
  /// </summary>
  public const int NoHandTracker = -1;

}
