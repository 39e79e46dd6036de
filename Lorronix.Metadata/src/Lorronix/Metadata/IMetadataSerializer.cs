namespace Lorronix.Metadata;

/// <summary>
/// Represents service for operating with metadata.
/// </summary>
public interface IMetadataSerializer
{
    /// <summary>
    /// Serializes metadata to target format.
    /// </summary>
    /// <param name="data">Metadata to serialize.</param>
    /// <returns>Serialized result metadata.</returns>
    string Serialize(object data);

    /// <summary>
    /// Serializes metadata to provided <paramref name="stream"/>.
    /// </summary>
    /// <param name="stream"><see cref="Stream"/> to put serialization result.</param>
    /// <param name="data">Metadata to serialize.</param>
    void Serialize(Stream stream, object data);

    /// <summary>
    /// Deserializes metadata from target format.
    /// </summary>
    /// <param name="stream"><see cref="Stream"/> to read data from.</param>
    /// <param name="type">Type of <see cref="object"/> to deserialize.</param>
    /// <returns>Deserialized metadata.</returns>
    object Deserialize(Stream stream, Type type);

    /// <summary>
    /// Deserializes metadata from target format.
    /// </summary>
    /// <typeparam name="T">Type of <see cref="object"/> to deserialize to.</typeparam>
    /// <param name="stream"><see cref="Stream"/> to read data from.</param>
    /// <returns>Deserialized metadata.</returns>
    T Deserialize<T>(Stream stream);
}
