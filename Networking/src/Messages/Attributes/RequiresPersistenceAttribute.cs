/*
 * Class attribute that subclasses inherit; it derives from ForwardMessageAttribute and marks
 * message types that require persistence.
 */
namespace Networking.Messages.Attributes
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class RequiresPersistenceAttribute : ForwardMessageAttribute
    {
        public RequiresPersistenceAttribute() : base()
        {
        }
    }
}
