// Stand-in for Keycloak.AuthServices.Authorization (not served): the realm-role policy the sessions
// server calls. A user passes with any of the roles listed in the token's realm_access claim.
using System.Text.Json;
using Microsoft.AspNetCore.Authorization;

namespace Keycloak.AuthServices.Authorization;

public static class KeycloakPolicyBuilderExtensions
{
    public static AuthorizationPolicyBuilder RequireRealmRoles(this AuthorizationPolicyBuilder builder, params string[] roles) =>
        builder.RequireAssertion(context => context.User.FindAll("realm_access").Any(claim =>
        {
            using var document = JsonDocument.Parse(claim.Value);
            return document.RootElement.TryGetProperty("roles", out var realmRoles) &&
                   realmRoles.EnumerateArray().Any(role => roles.Contains(role.GetString()));
        }));
}
