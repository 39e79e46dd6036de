/*
 * Holds the string names of three HTTP clients, matched by their exact values.
 */
namespace Lorronix.Library.Identity;

public static class Constants
{
    public const string DiscoveryCacheHttpClientName = "DiscoveryCacheHttpClient";
    public const string IdentityHttpClientName = "IdentityHttpClient";
    public const string KeycloakHttpClientName = "KeycloakHttpClientName";
}
