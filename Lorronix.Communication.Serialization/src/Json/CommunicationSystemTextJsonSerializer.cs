/*
 * Converts objects to and from JSON strings with System.Text.Json. Overloads without type metadata
 * use a private copy of the given options with MessageDefinitionConverter added. JsonTypeInfo
 * overloads use the metadata's own options instead, so that converter applies there only if those
 * options already include it.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace Lorronix.Communication.Serialization.Json;

public class CommunicationSystemTextJsonSerializer : ICommunicationSerializer, ICommunicationSystemTextJsonSerializer
{
    private readonly JsonSerializerOptions _serializerOptions;

    public CommunicationSystemTextJsonSerializer(JsonSerializerOptions serializerOptions)
    {
        // Copying leaves the caller's options untouched; options already used for serialization
        // are locked and would reject a new converter.
        _serializerOptions = new JsonSerializerOptions(serializerOptions);
        _serializerOptions.Converters.Add(new MessageDefinitionConverter());
    }

    [RequiresUnreferencedCode("")]
    [RequiresDynamicCode("")]
    public T? Deserialize<T>(string data)
    {
        return JsonSerializer.Deserialize<T>(data, _serializerOptions);
    }

    public T? Deserialize<T>(string data, JsonTypeInfo<T> jsonTypeInfo)
    {
        return JsonSerializer.Deserialize(data, jsonTypeInfo);
    }


    [RequiresUnreferencedCode("")]
    [RequiresDynamicCode("")]
    public string Serialize<T>(T? data)
    {
        return JsonSerializer.Serialize(data, _serializerOptions);
    }

    public string Serialize<T>(T? data, JsonTypeInfo<T> jsonTypeInfo)
    {
        return JsonSerializer.Serialize(data, jsonTypeInfo);
    }
}
