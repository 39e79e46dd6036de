using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Library.Identity;

/// <summary>
/// Keycloak client options.
/// </summary>
public sealed record IdentityBrowserClientOptions
{
#pragma warning disable IDE0060

    /// <summary>
    /// The domain of the authentication server, to be used when building login, logout and user info endpoint URLs.
    /// </summary>
    [Required]
    public string? RealmEndpoint { get; set; }

    /// <summary>
    /// Where to redirect to after login.
    /// </summary>
    [Required]
    public Uri? RedirectUrl { get; set; }

    /// <summary>
    /// Where to redirect to after logout.
    /// </summary>
    public Uri? LogoutRedirectUrl { get; set; }

    /// <summary>
    /// Must use HTTPS when calling this token endpoint.
    /// </summary>
    public bool RequireHttps { get; set; } = true;
#pragma warning restore IDE0060
}
