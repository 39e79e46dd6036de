using System.Text.Json;
using Microsoft.Extensions.Options;
using SharpYaml;

namespace Lorronix.Metadata;

/// <summary>
/// Provides method for creating default instance of <see cref="IMetadataSerializer"/>.
/// </summary>
public static class DefaultMetadataSerializerFactory
{
    /// <summary>
    /// Creates default instance of <see cref="IMetadataSerializer"/>.
    /// </summary>
    /// <returns>Created instance of <see cref="IMetadataSerializer"/>.</returns>
    public static IMetadataSerializer Create() => new MetadataSerializer(
        Options.Create(s_defaultSerializerOptions));

    /// <summary>
    /// One options object shared by every instance from Create, so mutating it changes naming for
    /// all of them. Camel case writes a property named ContentTitle as contentTitle.
    /// </summary>
    internal static readonly YamlSerializerOptions s_defaultSerializerOptions = new YamlSerializerOptions
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
    };
}
