/*
 * Class attribute that marks message types requiring a session; it carries no data.
 */
namespace Networking.Messages.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class RequiresSessionAttribute : Attribute
    {
        public RequiresSessionAttribute()
        {
        }
    }
}
