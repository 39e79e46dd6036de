/*
 * Frames every message as protobuf field 1 holding an integer type value, then field 2 holding a
 * metadata string, then the message body written through the shared RuntimeTypeModel. Subclasses
 * supply how the type value is chosen and how the body is read back, while this base class does
 * the framing, builds the metadata text and peeks at the type value. Metadata is assembled in
 * pooled MetadataSerializer instances as key&value pairs joined by '!', and ForwardMessage
 * attribute values are cached per message type and joined by '$' under a single key.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.ObjectPool;
using Microsoft.Extensions.Options;
using Microsoft.IO;
using Networking.Messages;
using Networking.Messages.Attributes;
using ProtoBuf;
using System.Collections.Concurrent;
using System.Reflection;
using System.Text;

namespace Networking.Serialization.Protobuf;

public abstract class ProtobufMessageSerializationBaseProvider : IMessageSerializationProvider
{
    /// <summary>
    /// Collects key-value pairs and flattens them to text; instances are reused through an object
    /// pool, so they must be emptied before being returned.
    /// </summary>
    public class MetadataSerializer
    {
        private readonly Dictionary<object, object> _dictionary = new();
        private readonly StringBuilder _stringBuilder = new();

        public MetadataSerializer()
        {
        }

        /// <summary>
        /// Parses Serialize output back into string pairs: "a&amp;1!b&amp;2" yields a→"1" and
        /// b→"2"; original key and value types are not restored, and a repeated key throws from
        /// Dictionary.Add.
        /// </summary>
        public MetadataSerializer(string value)
        {
            foreach (var keyValuePair in value.Split(BlockSeparator))
            {
                var property = keyValuePair.Split(KeyValueSeparator);
                _dictionary.Add(property[0], property[1]);
            }
        }

        public void Add(object key, object value)
        {
            _dictionary.Add(key, value);
        }

        public void Clear()
        {
            _dictionary.Clear();
        }

        public IReadOnlyDictionary<object, object> GetAll()
        {
            return _dictionary;
        }

        /// <summary>
        /// Pairs appear in the dictionary's enumeration order, with '!' only between pairs: two
        /// pairs give "k1&amp;v1!k2&amp;v2", one pair gives "k1&amp;v1", and none gives an empty
        /// string.
        /// </summary>
        public string Serialize()
        {
            _stringBuilder.Clear();

            var count = 0;
            var dictionaryCount = _dictionary.Count;
            foreach (var keyValuePair in _dictionary)
            {
                count++;
                _stringBuilder
                    .Append(keyValuePair.Key)
                    .Append(KeyValueSeparator)
                    .Append(keyValuePair.Value);
                if (count < dictionaryCount)
                {
                    _stringBuilder.Append(BlockSeparator);
                }
            }

            return _stringBuilder.ToString();
        }
    }

    protected const char AttributesSeparator = '$';
    private const char KeyValueSeparator = '&';
    private const char BlockSeparator = '!';

    protected readonly IMessageTypeProvider messageTypeProvider;
    protected readonly IMessageAttributeTypeProvider messageAttributeTypeProvider;
    protected readonly ProtobufSerializationOptions serializationOptions;
    protected readonly ILogger<ProtobufMessageSerializationBaseProvider> logger;
    /// <summary>
    /// A single static manager is shared by every provider instance, so the pooled buffers are
    /// reused across all of them.
    /// </summary>
    protected static readonly RecyclableMemoryStreamManager s_recyclableMemoryStreamManager = new();

    /// <summary>
    /// Caches the ForwardMessage attribute values per message type; the stored sequence is a
    /// deferred LINQ query, so the attribute provider lookup runs again each time it is enumerated.
    /// </summary>
    private readonly ConcurrentDictionary<Type, IEnumerable<int>> _messageAttributesMap = new();
    private readonly ObjectPool<MetadataSerializer> _metadataSerializerObjectPool;

    protected ProtobufMessageSerializationBaseProvider(IMessageTypeProvider messageTypeProvider,
        IMessageAttributeTypeProvider messageAttributeTypeProvider,
        IOptions<ProtobufSerializationOptions> serializationOptionsAccessor,
        ILogger<ProtobufMessageSerializationBaseProvider> logger)
    {
        this.messageTypeProvider = messageTypeProvider;
        this.messageAttributeTypeProvider = messageAttributeTypeProvider;
        serializationOptions = serializationOptionsAccessor.Value;
        this.logger = logger;
        var defaultObjectPoolProvider = new DefaultObjectPoolProvider();
        _metadataSerializerObjectPool = defaultObjectPoolProvider.Create<MetadataSerializer>();
    }

    /// <summary>
    /// WriteMessage fills a pooled stream, and ToArray copies its contents out before the stream is
    /// disposed and returned to the pool.
    /// </summary>
    public ArraySegment<byte> GetBytes<TMessage>(TMessage message) where TMessage : IMessage
    {
        using var memoryStream = s_recyclableMemoryStreamManager.GetStream();
        var writer = ProtoWriter.State.Create(memoryStream, serializationOptions.Model);
        WriteMessage(memoryStream, writer, message);
        return new ArraySegment<byte>(memoryStream.ToArray(), 0, (int)memoryStream.Length);
    }

    /// <summary>
    /// Writes field 1 as a varint type value and field 2 as a length-delimited metadata string,
    /// then the message itself; GetMessageType and ReadMessage read the fields back in this order.
    /// </summary>
    protected void WriteHeaderAndMessage<TMessage>(ProtoWriter.State writer, TMessage message, int messageTypeValue)
        where TMessage : IMessage
    {
        writer.WriteFieldHeader(1, WireType.Variant);
        writer.WriteInt32(messageTypeValue);

        var messageType = message.GetType();
        // If two threads miss the cache at the same time, TryAdd keeps the first entry and ignores
        // the second, so the race only repeats the reflection work.
        if (!_messageAttributesMap.ContainsKey(messageType))
        {
            _messageAttributesMap.TryAdd(messageType,
                messageType
                    .GetCustomAttributes<ForwardMessageAttribute>(true)
                    .Select(attr => messageAttributeTypeProvider.GetValueForType(attr.GetType()))
            );
        }

        var metadata = _messageAttributesMap[messageType];
        var metadataSerializer = _metadataSerializerObjectPool.Get();
        // Attribute values 3 and 7 give "3$7" under AttributesKey; a type without ForwardMessage
        // attributes gives an empty string, and the key is still written.
        metadataSerializer.Add(MessageConstants.AttributesKey, string.Join(AttributesSeparator, metadata));
        // Only Message instances carry extra metadata; their keys and values are turned into text
        // by StringBuilder.Append(object), so the reader receives strings.
        if (message is Message m)
        {
            foreach (var pair in m.Metadata)
            {
                metadataSerializer.Add(pair.Key.UntypedValue, pair.Value.UntypedValue);
            }
        }

        writer.WriteFieldHeader(2, WireType.String);
        writer.WriteString(metadataSerializer.Serialize());

        writer.SerializeRoot(message);
        // Cleared before returning to the pool so that the next Get starts with an empty
        // dictionary and Add does not hit duplicate keys.
        metadataSerializer.Clear();
        _metadataSerializerObjectPool.Return(metadataSerializer);
    }

    public IMessage GetMessage(byte[] data)
    {
        using var memoryStream = s_recyclableMemoryStreamManager.GetStream(data);
        var reader = ProtoReader.State.Create(memoryStream, serializationOptions.Model);
        return ReadMessage(memoryStream, reader, data);
    }

    /// <summary>
    /// Reads only the first field header and its int, relying on WriteHeaderAndMessage putting the
    /// type value first; the metadata and the body are not parsed.
    /// </summary>
    public int GetMessageType(byte[] data)
    {
        using var memoryStream = s_recyclableMemoryStreamManager.GetStream(data);
        var reader = ProtoReader.State.Create(memoryStream, serializationOptions.Model);
        reader.ReadFieldHeader();
        return reader.ReadInt32();
    }

    /// <summary>
    /// Returns false when the type provider knows no type for the value; unreadable data still
    /// throws while the value is being read.
    /// </summary>
    public bool TryGetMessageType(byte[] data, out Type? type)
    {
        var value = GetMessageType(data);
        type = messageTypeProvider.GetTypeForValue(value);
        return type != null;
    }

    protected abstract IMessage ReadMessage(Stream stream, ProtoReader.State reader, byte[] data);
    protected abstract void WriteMessage<TMessage>(Stream stream, ProtoWriter.State writer, TMessage message)
        where TMessage : IMessage;
}
