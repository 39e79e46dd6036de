/*
 * Implements the metadata serializer over SharpYaml's static YamlSerializer, giving each serialize
 * and deserialize overload the same options object taken from the injected accessor.
 */
using Microsoft.Extensions.Options;
using SharpYaml;

namespace Lorronix.Metadata;

internal sealed class MetadataSerializer : IMetadataSerializer
{
    private readonly YamlSerializerOptions _yamlSerializerOptions;

    /// <summary>
    /// Value is read once here, so every later call reuses the options captured at construction.
    /// </summary>
    public MetadataSerializer(IOptions<YamlSerializerOptions> yamlSerializerOptionsAccessor) =>
        _yamlSerializerOptions = yamlSerializerOptionsAccessor.Value;

    public string Serialize(object data) => YamlSerializer.Serialize(data, _yamlSerializerOptions);

    public void Serialize(Stream stream, object data) => YamlSerializer.Serialize(stream, data, _yamlSerializerOptions);

    public object Deserialize(Stream stream, Type type) =>
        YamlSerializer.Deserialize(stream, type, _yamlSerializerOptions);

    public T Deserialize<T>(Stream stream) => YamlSerializer.Deserialize<T>(stream, _yamlSerializerOptions);
}
