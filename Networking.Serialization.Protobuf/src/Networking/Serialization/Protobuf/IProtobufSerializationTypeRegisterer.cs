/*
 * Contract for adding a type to the shared protobuf model at runtime.
 */
namespace Networking.Serialization.Protobuf;

public interface IProtobufSerializationTypeRegisterer
{
    void RegisterType(Type type);
}
