/*
 * Each call takes a JsonTypeInfo, so the type metadata and its options come with the call;
 * deserializing returns null for a JSON null.
 */
using System.Text.Json.Serialization.Metadata;

namespace Lorronix.Library.Serialization.Json;

/// <summary>Serialization through source-generated type information.</summary>
public interface ISystemTextJsonSerializer
{
    string Serialize<T>(T value, JsonTypeInfo<T> jsonTypeInfo);

    ValueTask<T?> DeserializeAsync<T>(Stream stream, JsonTypeInfo<T> jsonTypeInfo, CancellationToken cancellationToken);
}
