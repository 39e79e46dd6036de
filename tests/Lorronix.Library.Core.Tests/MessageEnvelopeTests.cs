/*
 * Checks the message envelope format of the communication JSON serializer. A Message<T> is written
 * as Type plus Data, and reading it as MessageDefinition keeps Data as raw JSON text, which is
 * deserialized in a second step.
 */
using System.Text.Json;
using Lorronix.Communication.Messages;
using Lorronix.Communication.Serialization;
using Lorronix.Communication.Serialization.Json;
using Xunit;

namespace Lorronix.Library.Core.Tests;

public class MessageEnvelopeTests
{
    private readonly ICommunicationSerializer _serializer = new CommunicationSystemTextJsonSerializer(new JsonSerializerOptions());

    [Fact]
    public void Envelope_IsSentAsTypeAndData_AndReadBackWithItsDataLeftAsJson()
    {
        var json = _serializer.Serialize(new Message<StatusData> { Type = "StatusChanged", Data = new StatusData("Unity", "Closed") });

        var definition = _serializer.Deserialize<MessageDefinition>(json);

        Assert.Equal("StatusChanged", definition.Type);
        // The second pass turns the kept JSON text into the payload type.
        Assert.Equal(new StatusData("Unity", "Closed"), _serializer.Deserialize<StatusData>(definition.Data!));
    }

    [Fact]
    public void Envelope_ReadingRules()
    {
        // A missing Type reads as null, and a string Data is kept as its plain text.
        Assert.Equal(new MessageDefinition(null, "plain"), _serializer.Deserialize<MessageDefinition>("{\"Data\":\"plain\"}"));
        Assert.Throws<NotSupportedException>(() => _serializer.Deserialize<MessageDefinition>("[1]"));
        Assert.Throws<JsonException>(() => _serializer.Deserialize<MessageDefinition>("{\"Type\":1}"));
        // MessageDefinition can be read but not written.
        Assert.Throws<NotSupportedException>(() => _serializer.Serialize(new MessageDefinition("a", "b")));
    }

    public sealed record StatusData(string Group, string Name);
}
