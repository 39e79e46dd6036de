/*
 * Immutable pair of a property key and a typed value, passed in sequences to SetSessionProperties.
 */
using Networking.Serialization;

namespace Networking.Messages.Senders
{
    public sealed class SetSessionPropertyData<T>
    {
        public string PropertyKey { get; }
        public T Value { get; }

        public SetSessionPropertyData(string propertyKey, T value)
        {
            PropertyKey = propertyKey;
            Value = value;
        }
    }
}
