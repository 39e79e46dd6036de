using Prism.Events;

namespace Lorronix.Player.Library.Events
{
    ///<summary>
    /// Navigate main menu event. The param is the name of the view.
    ///</summary>
    public class NavigateMainMenuEvent : PubSubEvent<string>
    {
    }
}
