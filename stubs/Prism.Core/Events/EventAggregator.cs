// Stand-in for Prism.Core (not served): the event aggregator type the application start registers; nothing built
// subscribes to or publishes its events.
namespace Prism.Events;

public interface IEventAggregator;

public class EventAggregator : IEventAggregator;
