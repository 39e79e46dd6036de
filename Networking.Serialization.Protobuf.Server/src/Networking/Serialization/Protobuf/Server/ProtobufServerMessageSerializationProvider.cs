/*
 * Reads and writes the server's Protobuf messages, whose frames begin with an integer type value
 * and a metadata string. Frames with a type the message type provider knows are fully
 * deserialized. Other frames become forward messages that carry their parsed metadata and the
 * original bytes. On write, a forward message's bytes go back out unchanged. The public
 * ReadMessage overload reads only the header and keeps two metadata entries.
 */
namespace Networking.Serialization.Protobuf.Server;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using global::Networking.Server.Abstractions.Serialization;
using global::Networking.Server.Messages;
using global::Networking.Messages;
using global::Networking.Serialization;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using ProtoBuf;
using ProtoBuf.Meta;

public class ProtobufServerMessageSerializationProvider : ProtobufMessageSerializationBaseProvider,
	IServerMessageSerializationProvider
{
	public ProtobufServerMessageSerializationProvider(IMessageTypeProvider messageTypeProvider,
		IMessageAttributeTypeProvider messageAttributeTypeProvider, IOptions<ProtobufSerializationOptions> serializationOptionsAccessor,
		ILoggerFactory loggerFactory) : base(messageTypeProvider, messageAttributeTypeProvider, serializationOptionsAccessor,
		loggerFactory.CreateLogger<ProtobufMessageSerializationBaseProvider>())
	{
	}

	/// <summary>
	/// Reads only the header: the first field's type value is discarded, and the second field's
	/// metadata string is parsed, so the message body is never deserialized.
	/// </summary>
	public Message ReadMessage(byte[] data)
	{
		using var stream = s_recyclableMemoryStreamManager.GetStream(data);
		var reader = ProtoReader.State.Create(stream, serializationOptions.Model);
		reader.ReadFieldHeader();
		_ = reader.ReadInt32();
		reader.ReadFieldHeader();
		var readMetadata = reader.ReadString();
		var metadata = ReadMetadata(readMetadata);
		var parametersMetadata = new Dictionary<MessageParam, MessageParam>();
		// Only metadata keys "2" and "3" are copied, and each is rekeyed as an int parameter with
		// a string value, so for example "2" -> X becomes MessageParam<int>{2} ->
		// MessageParam<string>{"X"}; all other entries are dropped.
		if (metadata.TryGetValue(2.ToString(), out var contentType))
		{
			parametersMetadata[new MessageParam<int> { Value = 2 }] =
				new MessageParam<string> { Value = contentType.ToString() };
		}

		if (metadata.TryGetValue(3.ToString(), out var contentTypeFormat))
		{
			parametersMetadata[new MessageParam<int> { Value = 3 }] =
				new MessageParam<string> { Value = contentTypeFormat.ToString() };
		}

		return new InternalMessage { Metadata = parametersMetadata };
	}

	/// <inheritdoc cref="ProtobufMessageSerializationBaseProvider.ReadMessage" />
	protected override IMessage ReadMessage(Stream stream, ProtoReader.State reader, byte[] data)
	{
		reader.ReadFieldHeader();
		var messageTypeValue = reader.ReadInt32();
		reader.ReadFieldHeader();
		var readMetadata = reader.ReadString();
		//internal message type for server, where we just pass bytes and metadata
		var messageType = messageTypeProvider.GetTypeForValue(messageTypeValue);
		if (messageType != null)
		{
			// The stream is rewound to the reader's logical position, just past the header, before
			// it is handed to a separate Deserialize call.
			stream.Position = reader.GetPosition();
			return (IMessage)reader.Context.Model.Deserialize(messageType, stream);
		}

		var metadata = ReadMetadata(readMetadata);

		// Unknown types keep the whole original buffer, header included, so WriteMessage can send
		// it back out unchanged.
		return new ServerForwardMessage { Metadata = metadata, MessageBytes = data };
	}

	/// <inheritdoc cref="ProtobufMessageSerializationBaseProvider.WriteMessage" />
	protected override void WriteMessage<TMessage>(Stream stream, ProtoWriter.State writer, TMessage message)
	{
		var messageTypeValue = messageTypeProvider.GetValueForType(message.GetType());
		// An unregistered type has no value; only forwarded messages may pass, written back as
		// their raw bytes.
		if (messageTypeValue == MessageTypeProviderConstants.NotFoundValue)
		{
			if (message is ServerForwardMessage serverForwardMessage)
			{
				// The raw bytes go straight to the stream and bypass the ProtoWriter, so no new
				// header is written.
				stream.Write(serverForwardMessage.MessageBytes, 0, serverForwardMessage.MessageBytes.Length);
			}
			else
			{
				throw new InvalidOperationException($"Message type not registered: {message.GetType()}");
			}

			return;
		}

		WriteHeaderAndMessage(writer, message, messageTypeValue);
	}

	private Dictionary<object, object> ReadMetadata(string value)
	{
		var metadata = new Dictionary<object, object>(new MetadataSerializer(value).GetAll());
		// The string key "1" must exist, or the indexer throws KeyNotFoundException.
		var param = metadata[1.ToString()].ToString();
		if (!string.IsNullOrEmpty(param))
		{
			// A value such as "4$7" is split on '$', each part is parsed with the invariant
			// culture, and the parts map to two attribute types. A non-numeric part makes
			// int.Parse throw. The result is stored under the integer key 1, and the string key
			// "1" stays in the dictionary as well.
			metadata[1] = param.Split('$').Select(s =>
				messageAttributeTypeProvider.GetTypeForValue(int.Parse(s, System.Globalization.NumberStyles.Integer,
					System.Globalization.CultureInfo.InvariantCulture))!).ToArray();
		}
		else
		{
			// An empty value still leaves an entry under integer key 1, an empty Type array.
			metadata[1] = Array.Empty<Type>();
		}
		return metadata;
	}

	private sealed class InternalMessage : Message
	{
	}
}
