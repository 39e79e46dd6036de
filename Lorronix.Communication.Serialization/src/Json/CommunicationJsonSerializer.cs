/*
 * Serializes and deserializes values as JSON text through System.Text.Json, using a private copy
 * of the caller's options that also carries a MessageDefinitionConverter.
 */
using System.Text.Json;
using Lorronix.Communication.Serialization.Json;

namespace Lorronix.Communication.Serialization.Json
{
    public class CommunicationJsonSerializer : ICommunicationSerializer
    {
        private readonly JsonSerializerOptions _serializerOptions;

        public CommunicationJsonSerializer(JsonSerializerOptions serializerOptions)
        {
            // Copying leaves the caller's options unchanged when the converter is added, and still
            // works if those options are already locked by earlier use, since a locked instance
            // rejects new converters.
            _serializerOptions = new JsonSerializerOptions(serializerOptions);
            _serializerOptions.Converters.Add(new MessageDefinitionConverter());
        }

        public T Deserialize<T>(string data)
        {
            return JsonSerializer.Deserialize<T>(data, _serializerOptions);
        }

        public string Serialize<T>(T data)
        {
            return JsonSerializer.Serialize(data, _serializerOptions);
        }
    }
}
