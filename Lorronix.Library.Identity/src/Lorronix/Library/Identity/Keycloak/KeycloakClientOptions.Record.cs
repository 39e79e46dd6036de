using System.ComponentModel.DataAnnotations;

namespace Lorronix.Library.Identity.Keycloak;

/// <summary>
/// Keycloak provider options.
/// </summary>
public sealed record KeycloakClientOptions
{
    /// <summary>
    /// The domain of the authentication server, to be used when building login, logout and user info endpoint URLs.
    /// </summary>
    [Required]
    public string? RealmEndpoint { get; set; }
}
