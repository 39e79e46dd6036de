/*
 * User attributes of an account. Only locale is modelled; every other attribute goes to
 * AdditionalProperties, where KeycloakClient reads and writes custom attributes as string arrays.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lorronix.Library.Identity.Keycloak.DataModel;

internal sealed class UserProfileAttributesRepresentation
{
    private IDictionary<string, JsonElement>? _additionalProperties;

    [JsonPropertyName("locale")]
    public ICollection<string>? Locale { get; set; }

    [JsonExtensionData]
    public IDictionary<string, JsonElement> AdditionalProperties
    {
        // Created on first access, so the getter never returns null.
        get => _additionalProperties ??= new Dictionary<string, JsonElement>(StringComparer.Ordinal);
        set => _additionalProperties = value;
    }

    [JsonConstructor]
    public UserProfileAttributesRepresentation(ICollection<string>? locale)
    {
        Locale = locale;
    }
}
