/*
 * Implements both serializer interfaces over System.Text.Json. The ISerializer methods use the
 * options given at construction. The ISystemTextJsonSerializer methods ignore those options and
 * use the JsonTypeInfo passed in with each call.
 */
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace Lorronix.Library.Serialization.Json;

/// <summary>JSON through System.Text.Json: with the given options, or with source-generated type information.</summary>
public class SystemTextJsonSerializer(JsonSerializerOptions options) : ISerializer, ISystemTextJsonSerializer
{
    public string Serialize<T>(T value) => JsonSerializer.Serialize(value, options);

    public Task SerializeAsync<T>(Stream stream, T value, CancellationToken cancellationToken)
        => JsonSerializer.SerializeAsync(stream, value, options, cancellationToken);

    /// <summary>
    /// A JSON null gives default(T); the ! does not check it, so reference-type callers can still
    /// receive null.
    /// </summary>
    public T Deserialize<T>(Stream stream) => JsonSerializer.Deserialize<T>(stream, options)!;

    public async Task<T> DeserializeAsync<T>(Stream stream, CancellationToken cancellationToken)
        => (await JsonSerializer.DeserializeAsync<T>(stream, options, cancellationToken))!;

    public string Serialize<T>(T value, JsonTypeInfo<T> jsonTypeInfo) => JsonSerializer.Serialize(value, jsonTypeInfo);

    public ValueTask<T?> DeserializeAsync<T>(Stream stream, JsonTypeInfo<T> jsonTypeInfo, CancellationToken cancellationToken)
        => JsonSerializer.DeserializeAsync(stream, jsonTypeInfo, cancellationToken);
}
