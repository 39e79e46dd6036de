/*
 * Named shortcuts over IIdentityAttributeProvider that read claims by fixed claim names. Roles
 * come from the realm_access claim, whose text is parsed as JSON by the serializer obtained from
 * the provider's service container, and HasRole and the two role checks build on that list.
 * CanCreateSession treats an absent create_session claim as permission.
 */
using System.Text;
using Microsoft.Extensions.DependencyInjection;
using Lorronix.Library.Serialization;

#pragma warning disable S4055

namespace Lorronix.Library.Identity;

public static class IdentityAttributeProviderExtensions
{
    public static string? GetUserId(this IIdentityAttributeProvider identityAttributeProvider)
    {
        return identityAttributeProvider.GetAttribute<string>("sub");
    }

    public static string? GetUserName(this IIdentityAttributeProvider identityAttributeProvider)
    {
        return identityAttributeProvider.GetAttribute<string>("preferred_username");
    }

    public static string? GetName(this IIdentityAttributeProvider identityAttributeProvider)
    {
        return identityAttributeProvider.GetAttribute<string>("given_name");
    }

    public static string? GetLastName(this IIdentityAttributeProvider identityAttributeProvider)
    {
        return identityAttributeProvider.GetAttribute<string>("family_name");
    }

    public static string? GetOrganizationId(this IIdentityAttributeProvider identityAttributeProvider)
    {
        return identityAttributeProvider.GetAttribute<string>("organization_id");
    }

    public static string? GetOrganizationName(this IIdentityAttributeProvider identityAttributeProvider)
    {
        return identityAttributeProvider.GetAttribute<string>("organization");
    }

    public static IEnumerable<string> GetRoles(this IIdentityAttributeProvider identityAttributeProvider)
    {
        // The claim holds JSON text for RealmAccessData. A missing or empty value returns no roles
        // before any service lookup.
        var realmAccessValue = identityAttributeProvider.GetAttribute<string>("realm_access");
        if (string.IsNullOrEmpty(realmAccessValue))
        {
            return [];
        }

        using var memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(realmAccessValue));
        // The cast requires the provider to also implement IIdentityAttributeServiceProvider, as
        // IdentityAttributeProvider does; any other implementation throws InvalidCastException
        // here. GetRequiredService throws if no ISerializationService is registered.
        var serializer = ServiceProviderServiceExtensions
            .GetRequiredService<ISerializationService>(
                ((IIdentityAttributeServiceProvider)identityAttributeProvider).ServiceProvider)
            .GetJsonSerializer();
        // A null result or a null Roles list both fall back to an empty sequence.
        if (serializer.Deserialize<RealmAccessData>(memoryStream) is RealmAccessData realmAccessData &&
            realmAccessData.Roles != null)
        {
            return realmAccessData.Roles;
        }

        return [];
    }

    public static bool HasRole(this IIdentityAttributeProvider identityAttributeProvider,
        string role)
    {
        // Each call reads and parses realm_access again.
        var roles = identityAttributeProvider.GetRoles();
        // Role names are compared ordinally, so case must match exactly.
        return roles.Any(attributeRole => attributeRole.Equals(role, StringComparison.Ordinal));
    }

    public static bool IsContentManager(this IIdentityAttributeProvider identityAttributeProvider)
    {
        return identityAttributeProvider.HasRole("lorronix-content-manager");
    }

    public static bool IsOrganizationAdministrator(this IIdentityAttributeProvider identityAttributeProvider)
    {
        return identityAttributeProvider.HasRole("lorronix-org-administrator");
    }

    /// <summary>
    /// An absent claim allows the session. A present claim is converted to bool, so "false" denies
    /// it, and a value that Convert cannot map to bool throws FormatException.
    /// </summary>
    public static bool CanCreateSession(this IIdentityAttributeProvider identityAttributeProvider) => !identityAttributeProvider.HasAttribute("create_session") || identityAttributeProvider.GetAttribute<bool>("create_session");

    /// <summary>
    /// JSON shape of realm_access. Roles stays null when the JSON has no matching property.
    /// </summary>
    public class RealmAccessData
    {
        public IEnumerable<string>? Roles { get; set; }
    }
}
