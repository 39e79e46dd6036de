using System.ComponentModel.DataAnnotations;

namespace Lorronix.Library.Identity;

/// <summary>
/// General options.
/// </summary>
public sealed record IdentityOptions
{
    /// <summary>
    /// Url of the OpenID provider.
    /// </summary>
    [Required]
    public Uri? Url { get; set; }
}
