/*
 * Typed parameter whose untyped setter casts to T and stores default for null.
 */
namespace Networking.Messages;

public sealed class MessageParam<T> : MessageParam
{
    public T? Value { get; set; }

    public override object? UntypedValue
    {
        get => Value;
        set => Value = value == null ? default : (T)value;
    }
}
