/*
 * Claim type names kept as constants so that token lookups need not repeat the raw strings.
 */
using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Library.Identity.Keycloak;

[ExcludeFromCodeCoverage]
public static class IdentityClaimNames
{
    public const string PreferredUsername = "preferred_username";
    public const string Organization = "organization";
}
