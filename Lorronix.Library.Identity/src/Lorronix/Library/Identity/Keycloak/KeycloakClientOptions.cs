/*
 * Holds the realm endpoint path, which KeycloakClient resolves against the identity base URL.
 */
using System.ComponentModel.DataAnnotations;

namespace Lorronix.Library.Identity.Keycloak;

public class KeycloakClientOptions
{
    [Required]
    public string RealmEndpoint { get; set; }
}
