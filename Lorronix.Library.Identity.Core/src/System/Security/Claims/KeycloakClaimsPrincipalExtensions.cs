using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Claims;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace System.Security.Claims;

/// <summary>
/// Provides extension methods for accessing keycloak identity claims.
/// </summary>
public static class KeycloakClaimsPrincipalExtensions
{
    /// <summary>
    /// This one key both locates an organization in organization_data and is left out of the
    /// attributes returned for it.
    /// </summary>
    private const string OrganizationIdAttributeName = "id";

    /// <summary>
    /// Target for realm_access JSON such as {"roles":["a","b"]}. Property matching is
    /// case-sensitive, so a differently cased "roles" leaves Roles null.
    /// </summary>
    internal sealed class RealmAccessData
    {
        [JsonPropertyName("roles")] public IEnumerable<string> Roles { get; set; }
    }

    /// <summary>
    /// Get the keycloak <c>create_session</c> claim value.
    /// </summary>
    /// <param name="principal">The <see cref="ClaimsPrincipal"/> on which the method is invoked.</param>
    /// <returns>Whether to create a keycloak session for the user.</returns>
    public static bool? GetCreateSession(this ClaimsPrincipal principal)
    {
        // The value goes through GetClaim<T>, so a missing or non-boolean claim gives null rather
        // than throwing.
        return principal.GetClaim<bool?>("create_session");
    }

    /// <summary>
    /// Get the keycloak <c>max_concurrent_connections</c> claim value.
    /// </summary>
    /// <param name="principal">The <see cref="ClaimsPrincipal"/> on which the method is invoked.</param>
    /// <returns>The max number of concurrent connections to resources for the current user.</returns>
    public static int? GetMaxConcurrentConnections(this ClaimsPrincipal principal)
    {
        // A missing or non-integer claim gives null. A value like "5" gives 5.
        return principal.GetClaim<int?>("max_concurrent_connections");
    }

    /// <summary>
    /// Get the keycloak <c>max_concurrent_connections_limited</c> claim value.
    /// </summary>
    /// <param name="principal">The <see cref="ClaimsPrincipal"/> on which the method is invoked.</param>
    /// <returns>Whether the number of concurrent connections to resources is limited for the current user.</returns>
    public static bool? GetMaxConcurrentConnectionsLimited(this ClaimsPrincipal principal)
    {
        return principal.GetClaim<bool?>("max_concurrent_connections_limited");
    }

    /// <summary>
    /// Get the keycloak <c>max_session_connections</c> claim value.
    /// </summary>
    /// <param name="principal">The <see cref="ClaimsPrincipal"/> on which the method is invoked.</param>
    /// <returns>The max number of connections to a resource for the current user session.</returns>
    public static int? GetMaxSessionConnections(this ClaimsPrincipal principal)
    {
        return principal.GetClaim<int?>("max_session_connections");
    }

    /// <summary>
    /// Get the keycloak <c>network_server_id</c> claim value.
    /// </summary>
    /// <param name="principal">The <see cref="ClaimsPrincipal"/> on which the method is invoked.</param>
    /// <returns>The ID of the last used network server by the user</returns>
    public static string GetNetworkServerId(this ClaimsPrincipal principal)
    {
        return principal.GetClaim("network_server_id");
    }

    /// <summary>
    /// Get the keycloak <c>group_ids</c> claim value.
    /// </summary>
    /// <param name="principal">The <see cref="ClaimsPrincipal"/> on which the method is invoked.</param>
    /// <returns>The first group ID in the array, if present; otherwise null.</returns>
    public static string GetGroupId(this ClaimsPrincipal principal)
    {
        return principal.GetGroupIds()?.FirstOrDefault();
    }

    /// <summary>
    /// Get the keycloak <c>group_ids</c> claim value.
    /// </summary>
    /// <param name="principal">The <see cref="ClaimsPrincipal"/> on which the method is invoked.</param>
    /// <returns>An array of group IDs.</returns>
    public static IEnumerable<string> GetGroupIds(this ClaimsPrincipal principal)
    {
        var results = principal.GetClaims("group_ids");
        // An empty result becomes null, so callers such as GetGroupId rely on ?. rather than on a
        // length check. Each group_ids claim instance contributes one entry.
        return results.Length == 0 ? null : results;
    }

    /// <summary>
    /// Get the keycloak <c>group_names</c> claim value.
    /// </summary>
    /// <param name="principal">The <see cref="ClaimsPrincipal"/> on which the method is invoked.</param>
    /// <returns>The first group name in the array, if present; otherwise null</returns>
    public static string GetGroupName(this ClaimsPrincipal principal)
    {
        return principal.GetGroupNames()?.FirstOrDefault();
    }

    /// <summary>
    /// Get the keycloak <c>group_names</c> claim value.
    /// </summary>
    /// <param name="principal">The <see cref="ClaimsPrincipal"/> on which the method is invoked.</param>
    /// <returns>An array of group names</returns>
    public static IEnumerable<string> GetGroupNames(this ClaimsPrincipal principal)
    {
        var results = principal.GetClaims("group_names");
        // Same empty-to-null rule as GetGroupIds.
        return results.Length == 0 ? null : results;
    }

    /// <summary>
    /// Get the keycloak <c>realm_access</c> claim value.
    /// </summary>
    /// <param name="principal">The <see cref="ClaimsPrincipal"/> on which the method is invoked.</param>
    /// <returns>The roles assigned to the user.</returns>
    public static IEnumerable<string> GetRoles(this ClaimsPrincipal principal)
    {
        return GetRealmRoles(principal);
    }

    /// <summary>
    /// Gets the user's region from the identity claim.
    /// </summary>
    /// <param name="principal">The <see cref="ClaimsPrincipal"/> on which the method is invoked.</param>
    /// <returns>The user's region</returns>
    public static string GetRegion(this ClaimsPrincipal principal)
    {
        return principal.GetClaim("region");
    }

    /// <summary>
    /// Gets the user's organization from the identity claim.
    /// </summary>
    /// <param name="principal">The <see cref="ClaimsPrincipal"/> on which the method is invoked.</param>
    /// <returns>The first organization ID if present; otherwise null.</returns>
    public static string GetOrganizationId(this ClaimsPrincipal principal)
    {
        return principal.GetOrganizationIds()?.FirstOrDefault();
    }

    /// <summary>
    /// Gets the user's organization IDs from the identity claim.
    /// </summary>
    /// <param name="principal">The <see cref="ClaimsPrincipal"/> on which the method is invoked.</param>
    /// <returns>A list of organization IDs, or null if none are available.</returns>
    public static IEnumerable<string> GetOrganizationIds(this ClaimsPrincipal principal)
    {
        // Throws JsonException when the organization_data claim is not valid JSON, and
        // InvalidOperationException when its root is not an object.
        var items = principal.GetOrganizationItems();

        if (items == null)
        {
            return null;
        }

        var values = new List<string>();

        foreach (var item in items)
        {
            // Entries without an "id" property are skipped here rather than failing. GetString
            // throws if "id" is present but not a string or null.
            if (item.Value.TryGetProperty(OrganizationIdAttributeName, out var idValue))
            {
                values.Add(idValue.GetString());
            }
        }

        // Returns null, never an empty list, when no entry has an id.
        return values.Count <= 0 ? null : values;
    }

    /// <summary>
    /// Get the keycloak <c>organization_name</c> claim value.
    /// </summary>
    /// <param name="principal">The <see cref="ClaimsPrincipal"/> on which the method is invoked.</param>
    /// <returns>The first organization name in the array, if present; otherwise null.</returns>
    public static string GetOrganizationName(this ClaimsPrincipal principal)
    {
        return principal.GetOrganizationNames()?.FirstOrDefault();
    }

    /// <summary>
    /// Get the keycloak <c>organization_name</c> claim value.
    /// </summary>
    /// <param name="principal">The <see cref="ClaimsPrincipal"/> on which the method is invoked.</param>
    /// <returns>An array of organization names.</returns>
    public static IEnumerable<string> GetOrganizationNames(this ClaimsPrincipal principal)
    {
        var results = principal.GetClaims("organization_name");
        // Same empty-to-null rule as GetGroupIds.
        return results.Length == 0 ? null : results;
    }

    /// <summary>
    /// Get the keycloak <c>organization_data</c> claim value.
    /// </summary>
    /// <param name="principal">The <see cref="ClaimsPrincipal"/> on which the method is invoked.</param>
    /// <param name="organizationId">The unique ID of the organization to get attribute values for.</param>
    /// <returns>A dictionary of attributes for the organization.</returns>
    public static IDictionary<string, string> GetOrganizationAttributes(this ClaimsPrincipal principal,
        string organizationId)
    {
        // Shares the same parse of organization_data as GetOrganizationIds, including its
        // exceptions on malformed JSON.
        var items = principal.GetOrganizationItems();

        if (items == null)
        {
            return null;
        }

        foreach (var item in items.Select(p => p.Value))
        {
            // Unlike GetOrganizationIds, every organization scanned before a match must have an
            // "id" property. First throws otherwise.
            var idProperty = item.EnumerateObject()
                .First(p => p.Name.Equals(OrganizationIdAttributeName, StringComparison.Ordinal));

            // Compared ordinally, so the organization id must match exactly, including case. A
            // null organizationId matches an entry whose id is JSON null.
            if (string.Equals(organizationId, idProperty.Value.GetString(), StringComparison.Ordinal))
            {
                var result = new Dictionary<string, string>(StringComparer.Ordinal);
                foreach (var property in item.EnumerateObject())
                {
                    if (property.Name.Equals(OrganizationIdAttributeName, StringComparison.Ordinal))
                    {
                        continue;
                    }

                    // Every attribute other than "id" must be a non-empty JSON array of strings.
                    // Only the first element is kept, e.g. {"id":"o1","x":["a","b"]} gives
                    // {"x":"a"} for "o1".
                    var valuesArray = property.Value.EnumerateArray();
                    var firstValue = valuesArray.First();
                    result.Add(property.Name, firstValue.GetString());
                }

                // Only the first organization with a matching id is used. Later ones with the same
                // id are never read.
                return result;
            }
        }

        // no matches
        return null;
    }

    /// <summary>
    /// Get the list of realm roles assigned to the user.
    /// </summary>
    /// <param name="principal">The <see cref="ClaimsPrincipal"/> on which the method is invoked.</param>
    /// <returns>An enumerable of role strings.</returns>
    private static IEnumerable<string> GetRealmRoles(this ClaimsPrincipal principal)
    {
        var realmAccessJson = principal.GetClaim("realm_access");
        // A missing or empty realm_access claim gives null, not an empty sequence.
        if (string.IsNullOrEmpty(realmAccessJson))
        {
            return null;
        }

        using var stream = new MemoryStream(Encoding.UTF8.GetBytes(realmAccessJson));
        // Malformed JSON throws JsonException and is not caught. A literal JSON null deserializes
        // to null, which the next line passes through as a null role list.
        var realmAccessData = JsonSerializer.Deserialize<RealmAccessData>(stream);
        return realmAccessData?.Roles;
    }

    /// <summary>
    /// Gets the user's organizations from the identity claim.
    /// </summary>
    /// <param name="principal">The <see cref="ClaimsPrincipal"/> on which the method is invoked.</param>
    /// <returns>An array of JSON properties for the organizations, or null if none are available.</returns>
    private static JsonProperty[] GetOrganizationItems(this ClaimsPrincipal principal)
    {
        var data = principal.GetOrganizationData();
        if (data == null)
        {
            return null;
        }

        // Each top-level property of organization_data is one organization. An empty object {}
        // becomes null, so callers only need a null check.
        var items = data.RootElement.EnumerateObject().ToArray();
        return items.Length == 0 ? null : items;
    }

    /// <summary>
    /// Gets the user's organization data from the identity claim.
    /// </summary>
    /// <param name="principal">The <see cref="ClaimsPrincipal"/> on which the method is invoked.</param>
    /// <returns>The user's organization data JSON document</returns>
    private static JsonDocument GetOrganizationData(this ClaimsPrincipal principal)
    {
        var organizationJson = principal.GetClaim("organization_data");
        // A missing or empty claim gives null before parsing, so an empty string never reaches
        // JsonDocument.Parse.
        if (string.IsNullOrEmpty(organizationJson))
        {
            return null;
        }

        using var stream = new MemoryStream(Encoding.UTF8.GetBytes(organizationJson));
        // The parsed document is returned to the caller, while the stream is disposed when this
        // method exits.
        return JsonDocument.Parse(stream);
    }
}
