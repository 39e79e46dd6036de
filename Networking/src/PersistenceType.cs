/*
 * Persistence modes None, Last and All, where All has the value int.MaxValue.
 */
namespace Networking
{
    public enum PersistenceType
    {
        None = 0,
        Last = 1,
        All = int.MaxValue
    }
}
