using System.ComponentModel.DataAnnotations;

namespace Lorronix.Library.Identity;

/// <summary>
/// Currently used for client credentials.
/// </summary>
public sealed record IdentityClientOptions
{
    /// <summary>
    /// Client identifier.
    /// </summary>
    [Required]
    public string? ClientId { get; set; }

    /// <summary>
    /// Client scopes.
    /// </summary>
    public string? Scope { get; set; }
}
