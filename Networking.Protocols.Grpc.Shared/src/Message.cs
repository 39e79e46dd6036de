/*
 * Defines the payload carried by both channel calls, with Data serialized as protobuf field 1.
 */
using System.Runtime.Serialization;

namespace Networking.Protocols.Grpc.Shared;

[DataContract]
public class Message
{
    [DataMember(Order = 1)]
    public byte[]? Data { get; set; }
}
