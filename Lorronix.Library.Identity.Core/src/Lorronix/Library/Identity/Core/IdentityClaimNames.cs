using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Library.Identity.Core;

/// <summary>
/// Defines constants for identity-related claim names.
/// </summary>
[ExcludeFromCodeCoverage]
public static class IdentityClaimNames
{
    /// <summary>
    /// The control whether to create a keycloak session for the user.
    /// </summary>
    public const string CreateSession = "create_session";

    /// <summary>
    /// The maximum number of concurrent connections to a resource.
    /// </summary>
    public const string MaxConcurrentConnections = "max_concurrent_connections";

    /// <summary>
    /// Whether the number of concurrent connections to a resource is limited.
    /// </summary>
    public const string MaxConcurrentConnectionsLimited = "max_concurrent_connections_limited";

    /// <summary>
    /// The maximum number of concurrent connections to a resource for a user session.
    /// </summary>
    public const string MaxSessionConnections = "max_session_connections";

    /// <summary>
    /// The ID of the network server for the current user.
    /// </summary>
    public const string NetworkServerId = "network_server_id";

    /// <summary>
    /// The user's group IDs.
    /// </summary>
    public const string GroupIds = "group_ids";

    /// <summary>
    /// The user's group names.
    /// </summary>
    public const string GroupNames = "group_names";

    /// <summary>
    /// The user's organization names.
    /// </summary>
    public const string OrganizationName = "organization_name";

    /// <summary>
    /// The user's organization datum.
    /// </summary>
    public const string OrganizationDataName = "organization_data";

    /// <summary>
    /// The user's preferred name.
    /// </summary>
    public const string PreferredUsername = "preferred_username";

    /// <summary>
    /// The user's roles.
    /// </summary>
    public const string RealmAccess = "realm_access";

    /// <summary>
    /// The user's region.
    /// </summary>
    public const string Region = "region";
}
