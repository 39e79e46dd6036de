/*
 * Abstract base for class-level attributes on message types; only its subclasses can be applied.
 */
namespace Networking.Messages.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public abstract class ForwardMessageAttribute : Attribute
    {
        protected ForwardMessageAttribute()
        {
        }
    }
}
