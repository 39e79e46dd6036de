using System;
using System.ComponentModel.DataAnnotations;

namespace Lorronix.Library.Identity;

/// <summary>
/// Defines the configuration for the authorization server's discovery cache.
/// </summary>
public class DiscoveryCacheOptions
{
    /// <summary>
    /// Gets or sets the base <see cref="Uri" />.
    /// </summary>
    [Required]
    public Uri Url { get; set; } = null!;

    /// <summary>
    /// Override the authority base URL, optionally provide a client side base URL for discovery.
    /// </summary>
    /// <remarks>Realm must be included in the Authority URL for this to work.</remarks>
    public Uri? DiscoveryAuthorityUrl { get; set; }

    /// <summary>
    /// Gets or sets the realm endpoint
    /// </summary>
    [Required]
    public string RealmEndpoint { get; set; } = null!;

    /// <summary>
    /// Gets or sets a value indicating whether HTTPS is required for all endpoints obtained from the
    /// authorization server's discovery document.
    /// </summary>
    public bool RequireHttps { get; set; } = true;
}
