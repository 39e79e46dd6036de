/*
 * Holds the settings the registerer reads at startup: the message types to add to the protobuf
 * model, the value types to wrap as MessageParam<T>, and an optional hook that decides which
 * property names are mapped.
 */
namespace Networking.Messages.Serialization;

public class ProtobufSerializationTypeRegistererOptions
{
    /// <summary>
    /// Each primitive and string appears alone, as an array and as a List, so a
    /// MessageParam&lt;T&gt; exists for all three shapes; each options instance copies this list,
    /// so additions never change the shared set.
    /// </summary>
    private static readonly IEnumerable<Type> s_baseMessageParamTypes =
    [
        typeof(bool),
        typeof(bool[]),
        typeof(List<bool>),
        typeof(byte),
        typeof(byte[]),
        typeof(List<byte>),
        typeof(sbyte),
        typeof(sbyte[]),
        typeof(List<sbyte>),
        typeof(char),
        typeof(char[]),
        typeof(List<char>),
        typeof(decimal),
        typeof(decimal[]),
        typeof(List<decimal>),
        typeof(double),
        typeof(double[]),
        typeof(List<double>),
        typeof(float),
        typeof(float[]),
        typeof(List<float>),
        typeof(int),
        typeof(int[]),
        typeof(List<int>),
        typeof(long),
        typeof(long[]),
        typeof(List<long>),
        typeof(short),
        typeof(short[]),
        typeof(List<short>),
        typeof(string),
        typeof(string[]),
        typeof(List<string>),
        typeof(uint),
        typeof(uint[]),
        typeof(List<uint>),
        typeof(ushort),
        typeof(ushort[]),
        typeof(List<ushort>),
        typeof(ulong),
        typeof(ulong[]),
        typeof(List<ulong>)
    ];

    /// <summary>
    /// Receives a type and its public instance property names and returns the names to map;
    /// protobuf-net numbers the members in the order returned, so the hook can drop or reorder
    /// fields.
    /// </summary>
    public delegate string[] TypeProcessorHandler(Type type, string[] propertyNames);

    public TypeProcessorHandler? TypeProcessor { get; set; }
    public IList<Type> Types { get; } = new List<Type>();
    public IList<Type> MessageParamTypes { get; } = new List<Type>(s_baseMessageParamTypes);
}
