/*
 * JSON model of a Keycloak account as it is read from and posted back to the account service.
 * Unknown members are kept in AdditionalProperties, so a read-modify-write round trip keeps fields
 * this class does not model.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lorronix.Library.Identity.Keycloak.DataModel;

internal sealed class AccountRepresentation
{
    private IDictionary<string, JsonElement>? _additionalProperties;

    [JsonPropertyName("id")]
    public string? Id { get; set; }

    [JsonPropertyName("username")]
    public string? Username { get; set; }

    [JsonPropertyName("firstName")]
    public string? FirstName { get; set; }

    [JsonPropertyName("lastName")]
    public string? LastName { get; set; }

    [JsonPropertyName("email")]
    public string? Email { get; set; }

    [JsonPropertyName("emailVerified")]
    public bool EmailVerified { get; set; }

    [JsonPropertyName("userProfileMetadata")]
    public UserProfileMetadataRepresentation? UserProfileMetadata { get; set; }

    [JsonPropertyName("attributes")]
    public UserProfileAttributesRepresentation? Attributes { get; set; }

    [JsonExtensionData]
    public IDictionary<string, JsonElement> AdditionalProperties
    {
        // Created on first access with ordinal, case-sensitive keys, so the getter never returns
        // null even when the JSON had no extra members.
        get => _additionalProperties ??= new Dictionary<string, JsonElement>(StringComparer.Ordinal);
        set => _additionalProperties = value;
    }

    /// <summary>
    /// Deserialization goes through this constructor, binding parameters to JSON properties by
    /// name; a missing boolean arrives as false.
    /// </summary>
    [JsonConstructor]
    public AccountRepresentation(string? id, string? username, string? firstName, string? lastName, string? email, bool emailVerified, UserProfileMetadataRepresentation? userProfileMetadata, UserProfileAttributesRepresentation? attributes)
    {
        Id = id;
        Username = username;
        FirstName = firstName;
        LastName = lastName;
        Email = email;
        EmailVerified = emailVerified;
        UserProfileMetadata = userProfileMetadata;
        Attributes = attributes;
    }
}
