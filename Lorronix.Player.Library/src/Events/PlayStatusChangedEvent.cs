/*
 * Parameterless Prism pub-sub event raised when playback status changes.
 */
using Prism.Events;

namespace Lorronix.Player.Library.Events
{
    public class PlayStatusChangedEvent : PubSubEvent
    {
    }
}
