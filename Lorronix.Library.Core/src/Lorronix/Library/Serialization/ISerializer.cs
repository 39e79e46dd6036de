/*
 * Serializes values to a string and reads or writes them through streams, either synchronously or
 * asynchronously.
 */
namespace Lorronix.Library.Serialization;

public interface ISerializer
{
    string Serialize<T>(T value);

    Task SerializeAsync<T>(Stream stream, T value, CancellationToken cancellationToken);

    T Deserialize<T>(Stream stream);

    Task<T> DeserializeAsync<T>(Stream stream, CancellationToken cancellationToken);
}
