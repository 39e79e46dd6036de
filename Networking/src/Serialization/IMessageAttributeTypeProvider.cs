/*
 * Maps message attribute types to integer values and back.
 */
namespace Networking.Serialization
{
    public interface IMessageAttributeTypeProvider
    {
        int GetValueForType(Type type);
        Type GetTypeForValue(int value);
    }
}
