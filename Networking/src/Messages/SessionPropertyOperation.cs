/*
 * Kinds of operation on a session property: query, set a value, or delete.
 */
namespace Networking.Messages
{
    public enum SessionPropertyOperation
    {
        Query,
        SetValue,
        Delete
    }
}
