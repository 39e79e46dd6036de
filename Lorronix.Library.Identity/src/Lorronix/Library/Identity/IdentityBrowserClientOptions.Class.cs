using System;
using System.ComponentModel.DataAnnotations;

namespace Lorronix.Library.Identity;

/// <summary>
/// Defines the configuration for <see cref="IIdentityBrowserClient" />.
/// </summary>
public class IdentityBrowserClientOptions
{
    /// <summary>
    /// Gets or sets the realm endpoint.
    /// </summary>
    [Required]
    public string RealmEndpoint { get; set; } = null!;

    /// <summary>
    /// Gets or sets the login redirection <see cref="Uri" />.
    /// </summary>
    public Uri RedirectUrl { get; set; } = null!;

    /// <summary>
    /// Gets or sets the logout redirection <see cref="Uri" />.
    /// </summary>
    public Uri LogoutRedirectUrl { get; set; } = null!;

    /// <summary>
    /// Gets or sets a value indicating whether HTTPS is required for all endpoints obtained from the
    /// authorization server's discovery document.
    /// </summary>
    public bool RequireHttps { get; set; } = true;
}
