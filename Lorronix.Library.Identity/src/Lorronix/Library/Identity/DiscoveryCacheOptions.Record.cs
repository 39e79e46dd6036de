using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Library.Identity;

/// <summary>
/// Discovery cache options.
/// </summary>
public sealed record DiscoveryCacheOptions
{
    /// <summary>
    /// Url of the discovery endpoint of the OpenID provider.
    /// </summary>
    [RequiredIfNull(nameof(DiscoveryAuthorityUrl))]
    public Uri? Url { get; set; }

    /// <summary>
    /// Authority address of the Discovery endpoints. Kecloak: {baseUrl}/realms/{appRealm}.
    /// </summary>
    [RequiredIfNull(nameof(Url))]
    public Uri? DiscoveryAuthorityUrl { get; set; }

    /// <summary>
    /// Keycloak realm endpoint, like <c>master</c> etc. ({authority}/.well-known/openid-configuration).
    /// </summary>
    public string? RealmEndpoint { get; set; }

    /// <summary>
    /// Must use HTTPS when calling identity provider endpoints.
    /// </summary>
    public bool? RequireHttps { get; set; } = true;
}
