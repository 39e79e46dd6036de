/*
 * Maps message types to integer values through IMessageTypeProvider. A write is refused for a type
 * that has no value, and a read skips the metadata field and then deserializes the remaining bytes
 * as the type that the value names.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Networking.Messages;
using ProtoBuf;
using System.Globalization;

namespace Networking.Serialization.Protobuf;

public class ProtobufMessageSerializationProvider : ProtobufMessageSerializationBaseProvider
{
    public ProtobufMessageSerializationProvider(IMessageTypeProvider messageTypeProvider,
        IMessageAttributeTypeProvider messageAttributeTypeProvider,
        IOptions<ProtobufSerializationOptions> serializationOptionsAccessor,
        ILoggerFactory loggerFactory)
        : base(
            messageTypeProvider,
            messageAttributeTypeProvider,
            serializationOptionsAccessor,
            loggerFactory.CreateLogger<ProtobufMessageSerializationBaseProvider>())
    {
    }

    /// <summary>
    /// Reads fields 1 and 2 in the order they were written; the metadata string is read and
    /// discarded.
    /// </summary>
    protected override IMessage ReadMessage(Stream stream, ProtoReader.State reader, byte[] data)
    {
        reader.ReadFieldHeader();
        var value = reader.ReadInt32();

        reader.ReadFieldHeader();
        reader.ReadString();

        var type = messageTypeProvider.GetTypeForValue(value);
        if (type != null)
        {
            // The reader's position marks where the body starts, so the stream is moved there
            // before the model deserializes the rest as the root message.
            stream.Position = reader.GetPosition();
            return (IMessage)reader.Context.Model.Deserialize(type, stream);
        }

        // The unknown value is formatted with the invariant culture, so the message text is the
        // same on every locale.
        throw new InvalidOperationException("Message type value not found: " +
                                            value.ToString(CultureInfo.InvariantCulture));
    }

    protected override void WriteMessage<TMessage>(Stream stream, ProtoWriter.State writer, TMessage message)
    {
        var messageTypeValue = messageTypeProvider.GetValueForType(message.GetType());
        // A type that is not registered has no value; the check fails before any bytes are
        // written.
        if (messageTypeValue == MessageTypeProviderConstants.NotFoundValue)
        {
            throw new InvalidOperationException($"Message type not registered: {message.GetType()}");
        }

        // Reached only with a registered value, so the frame always carries a type number that the
        // reader can resolve.
        WriteHeaderAndMessage(writer, message, messageTypeValue);
    }
}
