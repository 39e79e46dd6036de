/*
 * Options holding a list of types that starts empty; the list instance is fixed and callers add to
 * it.
 */
namespace Networking.Messages.Serialization;

public class MessageTypeProviderOptions
{
    public IList<Type> Types { get; } = new List<Type>();
}
