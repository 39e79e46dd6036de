using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Player.Library.Configuration;

/// <summary>
/// Player user configuration.
/// </summary>
[ExcludeFromCodeCoverage]
public class PlayerUserOptions
{
    /// <summary>
    /// If the application is played in VR.
    /// </summary>
    public bool? IsVR { get; set; }

    /// <summary>
    /// The tracker selected when playing.
    /// </summary>
    public int? HandTracker { get; set; }

    /// <summary>
    /// The Unity extra launch parameters.
    /// </summary>
    [Required(AllowEmptyStrings = true)]
    public string ExtraParameters { get; set; } = string.Empty;
}
