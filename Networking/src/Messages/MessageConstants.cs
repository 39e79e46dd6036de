/*
 * Integer keys for message fields: attributes, target client ids, excluded client ids and message
 * id. Each key has a distinct value.
 */
namespace Networking.Messages
{
    public static class MessageConstants
    {
        public const int AttributesKey = 1;
        public const int TargetClientIdsKey = 2;
        public const int ExcludedClientIdsKey = 3;
        public const int MessageIdKey = 4;
    }
}
