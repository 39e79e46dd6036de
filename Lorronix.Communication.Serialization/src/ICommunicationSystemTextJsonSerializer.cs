/*
 * Declares string JSON serialization and deserialization driven by caller-supplied JsonTypeInfo
 * metadata rather than runtime reflection.
 */
using System.Text.Json.Serialization.Metadata;

namespace Lorronix.Communication.Serialization;

public interface ICommunicationSystemTextJsonSerializer
{
    string Serialize<T>(T? data, JsonTypeInfo<T> jsonTypeInfo);
    
    T? Deserialize<T>(string data, JsonTypeInfo<T> jsonTypeInfo);
}
