/*
 * Metadata for one user profile attribute: name, display name, required and read-only flags, and
 * validators, with unmodelled JSON members kept in AdditionalProperties.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lorronix.Library.Identity.Keycloak.DataModel;

internal sealed class UserProfileMetadataAttributeRepresentation
{
    private IDictionary<string, JsonElement>? _additionalProperties;

    [JsonPropertyName("name")]
    public string? Name { get; set; }

    [JsonPropertyName("displayName")]
    public string? DisplayName { get; set; }

    [JsonPropertyName("required")]
    public bool Required { get; set; }

    [JsonPropertyName("readOnly")]
    public bool ReadOnly { get; set; }

    /// <summary>
    /// Typed as object, so deserialization leaves it as a raw JsonElement rather than a typed
    /// model.
    /// </summary>
    [JsonPropertyName("validators")]
    public object? Validators { get; set; }

    [JsonExtensionData]
    public IDictionary<string, JsonElement> AdditionalProperties
    {
        // Created on first access with ordinal keys, so the getter never returns null.
        get => _additionalProperties ??= new Dictionary<string, JsonElement>(StringComparer.Ordinal);
        set => _additionalProperties = value;
    }

    /// <summary>
    /// Missing required or readOnly members bind as false.
    /// </summary>
    [JsonConstructor]
    public UserProfileMetadataAttributeRepresentation(string? name, string? displayName, bool required, bool readOnly, object? validators)
    {
        Name = name;
        DisplayName = displayName;
        Required = required;
        ReadOnly = readOnly;
        Validators = validators;
    }
}
