/*
 * Reads a JSON object into a MessageDefinition that pairs the "Type" property's text with the
 * "Data" property's raw JSON, leaving that payload unparsed; writing is not supported.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lorronix.Communication.Messages;

public class MessageDefinitionConverter : JsonConverter<MessageDefinition>
{
    public override MessageDefinition? Read(
        ref Utf8JsonReader reader,
        Type typeToConvert,
        JsonSerializerOptions options)
    {
        // Parsing the whole value moves the reader past it, as a converter's Read must.
        using var document = JsonDocument.ParseValue(ref reader);

        string? dataType = null;
        if (document.RootElement.TryGetProperty("Type", out var typeElement))
        {
            dataType = typeElement.ToString();
        }

        string? dataJson = null;
        if (document.RootElement.TryGetProperty("Data", out var dataElement))
        {
            // ToString gives an object's raw JSON but a JSON string's unquoted value; a missing
            // property stays null.
            dataJson = dataElement.ToString();
        }

        return new MessageDefinition(dataType, dataJson);
    }

    public override void Write(Utf8JsonWriter writer, MessageDefinition value, JsonSerializerOptions options)
    {
        throw new NotSupportedException();
    }
}
