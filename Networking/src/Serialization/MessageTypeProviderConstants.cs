/*
 * Holds the NotFoundValue constant, -1, for message type lookups.
 */
namespace Networking.Serialization
{
    public static class MessageTypeProviderConstants
    {
        public const int NotFoundValue = -1;
    }
}
