/*
 * Turns message data into a string and back into type T.
 */
namespace Lorronix.Communication.Serialization;

public interface ICommunicationSerializer
{
    T Deserialize<T>(string data);

    string Serialize<T>(T data);
}
