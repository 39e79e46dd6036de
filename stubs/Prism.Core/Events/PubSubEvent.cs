// Stand-in for Prism.Core (not served): the event base types the libraries' event classes derive from.
namespace Prism.Events;

public abstract class EventBase;

public class PubSubEvent : EventBase;

public class PubSubEvent<TPayload> : EventBase;
