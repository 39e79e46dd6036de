/*
 * Holds the RuntimeTypeModel shared by the serialization provider and the type registerer.
 */
using ProtoBuf.Meta;

namespace Networking.Serialization.Protobuf;

public class ProtobufSerializationOptions
{
    public RuntimeTypeModel Model { get; set; }
}
