/*
 * Holds the IsPersistent integer constant for session objects.
 */
namespace Networking
{
    public static class SessionObjectConstants
    {
        public const int IsPersistent = 1;
    }
}
