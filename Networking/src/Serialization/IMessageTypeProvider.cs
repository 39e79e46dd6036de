/*
 * Maps message types to integer values and back.
 */
namespace Networking.Serialization
{
    public interface IMessageTypeProvider
    {
        int GetValueForType(Type type);
        Type GetTypeForValue(int value);
    }
}
