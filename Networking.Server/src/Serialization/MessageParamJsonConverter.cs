/*
 * Converts MessageParam to and from JSON by recording the generic argument of the concrete
 * MessageParam<T> beside the value and rebuilding that MessageParam<T> by reflection on read.
 * Values use fresh default options, so the caller's naming policy and converters do not reach
 * them. As a dictionary key the whole object becomes a JSON string, which reading parses back.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Networking.Messages;

namespace Networking.Server.Serialization;

/// <summary>
/// Writes a MessageParam as {"Type": value type name, "Value": value}; as a dictionary key the same
/// object is written as JSON text.
/// </summary>
internal sealed class MessageParamJsonConverter : JsonConverter<MessageParam>
{
    private static readonly JsonSerializerOptions s_valueOptions = new();

    public override MessageParam Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        using var document = JsonDocument.ParseValue(ref reader);
        // Type.GetType finds a bare full name only in the core library or the calling assembly,
        // which is why Write adds the assembly for other types; an unresolved name throws.
        var valueType = Type.GetType(document.RootElement.GetProperty("Type").GetString()!, throwOnError: true)!;
        var param = (MessageParam)Activator.CreateInstance(typeof(MessageParam<>).MakeGenericType(valueType))!;
        param.UntypedValue = document.RootElement.GetProperty("Value").Deserialize(valueType, s_valueOptions);
        return param;
    }

    public override void Write(Utf8JsonWriter writer, MessageParam value, JsonSerializerOptions options)
    {
        var valueType = value.GetType().GetGenericArguments()[0];
        writer.WriteStartObject();
        writer.WriteString("Type", valueType.Assembly == typeof(object).Assembly ? valueType.FullName : valueType.AssemblyQualifiedName);
        writer.WritePropertyName("Value");
        JsonSerializer.Serialize(writer, value.UntypedValue, valueType, s_valueOptions);
        writer.WriteEndObject();
    }

    public override MessageParam ReadAsPropertyName(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // Re-encodes the key text and advances a fresh reader to its first token, as Read expects.
        var reader2 = new Utf8JsonReader(System.Text.Encoding.UTF8.GetBytes(reader.GetString()!));
        reader2.Read();
        return Read(ref reader2, typeToConvert, options);
    }

    public override void WriteAsPropertyName(Utf8JsonWriter writer, MessageParam value, JsonSerializerOptions options)
    {
        using var stream = new MemoryStream();
        using (var keyWriter = new Utf8JsonWriter(stream))
        {
            Write(keyWriter, value, options);
        }

        writer.WritePropertyName(System.Text.Encoding.UTF8.GetString(stream.ToArray()));
    }
}
