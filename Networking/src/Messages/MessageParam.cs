/*
 * Base for parameter wrappers that hash and compare by wrapped value, ignoring the wrapper's T.
 * This lets them serve as dictionary keys: a null value hashes to 0.
 */
namespace Networking.Messages;

public abstract class MessageParam
{
    public abstract object? UntypedValue { get; set; }

    public override int GetHashCode()
    {
        if (UntypedValue == null)
        {
            return 0;
        }

        return UntypedValue.GetHashCode();
    }

    public override bool Equals(object? obj)
    {
        return obj is MessageParam param && Equals(param.UntypedValue, UntypedValue);
    }
}
