using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Player.Library.Configuration;

/// <summary>
/// Third party links configuration.
/// </summary>
[ExcludeFromCodeCoverage]
public class AboutOptions
{
    /// <summary>
    /// The academy link.
    /// </summary>
    [Required]
    public string AcademyLink { get; set; } = null!;

    /// <summary>
    /// The app guides link.
    /// </summary>
    [Required]
    public string AppGuidesLink { get; set; } = null!;

    /// <summary>
    /// The docs link.
    /// </summary>
    [Required]
    public string DocsLink { get; set; } = null!;
}
