/*
 * Holds the BehaviourIdKey integer constant for behaviour messages.
 */
namespace Networking.Messages
{
    public static class BehaviourMessageConstants
    {
        public const int BehaviourIdKey = 10;
    }
}
