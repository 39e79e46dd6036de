/*
 * Generic shorthand that passes typeof(T) to RegisterType.
 */
namespace Networking.Serialization.Protobuf;

public static class ProtobufSerializationTypeRegistererExtensions
{
    public static void RegisterType<T>(this IProtobufSerializationTypeRegisterer registerer)
    {
        registerer.RegisterType(typeof(T));
    }
}
