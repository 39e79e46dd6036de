/*
 * Reads a MessageDefinition from a JSON object by buffering the whole object, then taking its
 * "Type" property as a string and its "Data" property as text. Writing is not supported and
 * throws.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Serialization;
using Lorronix.Communication.Messages;

namespace Lorronix.Communication.Serialization.Json;

public class MessageDefinitionConverter : JsonConverter<MessageDefinition>
{
    public override MessageDefinition Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        if (reader.TokenType == JsonTokenType.StartObject)
        {
            var jsonDocument = JsonDocument.ParseValue(ref reader);
            string? messageType = null;
            // Lookup is case-sensitive, and a missing property leaves the value null.
            if (jsonDocument.RootElement.TryGetProperty("Type", out var typeElement))
            {
                messageType = typeElement.GetString();
            }
            
            string? messageData = null;
            if (jsonDocument.RootElement.TryGetProperty("Data", out var dataElement))
            {
                // ToString gives raw JSON for objects and arrays but the unquoted value for
                // strings: {"Data":{"a":1}} yields {"a":1}, while {"Data":"x"} yields x.
                messageData = dataElement.ToString();
            }

            return new MessageDefinition(messageType, messageData);
        }
        throw new NotSupportedException("Must be an object");
    }

    public override void Write(Utf8JsonWriter writer, MessageDefinition value, JsonSerializerOptions options)
    {
        throw new NotSupportedException("Write not implemented");
    }
}
