/*
 * Profile metadata of an account: a list of per-attribute metadata entries, with unmodelled JSON
 * members kept in AdditionalProperties.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lorronix.Library.Identity.Keycloak.DataModel;

internal sealed class UserProfileMetadataRepresentation
{
    private IDictionary<string, JsonElement>? _additionalProperties;

    [JsonPropertyName("attributes")]
    public ICollection<UserProfileMetadataAttributeRepresentation>? Attributes { get; set; }

    [JsonExtensionData]
    public IDictionary<string, JsonElement> AdditionalProperties
    {
        // Created on first access with ordinal keys, so the getter never returns null and extra
        // members survive reserialization.
        get => _additionalProperties ??= new Dictionary<string, JsonElement>(StringComparer.Ordinal);
        set => _additionalProperties = value;
    }

    [JsonConstructor]
    public UserProfileMetadataRepresentation(ICollection<UserProfileMetadataAttributeRepresentation>? attributes)
    {
        Attributes = attributes;
    }
}
