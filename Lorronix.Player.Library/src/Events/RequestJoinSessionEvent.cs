using Prism.Events;

namespace Lorronix.Player.Library.Events
{
    ///<summary>
    /// Request join session event. The param is the invitation code.
    ///</summary>
    public class RequestJoinSessionEvent : PubSubEvent<string>
    {
    }
}
