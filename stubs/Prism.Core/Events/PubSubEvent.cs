// Stand-in for Prism.Core (not served): publish/subscribe events, written from the calls the libraries make.
using System.Reflection;

namespace Prism.Events;

/// <summary>Holds the subscriptions of one event. A subscription made without keeping the subscriber alive
/// holds its target weakly and is dropped once the target is collected.</summary>
public abstract class EventBase
{
    private readonly List<Subscription> _subscriptions = [];

    internal void Add(Delegate action, bool keepSubscriberReferenceAlive)
    {
        lock (_subscriptions)
        {
            _subscriptions.Add(new Subscription(action, keepSubscriberReferenceAlive));
        }
    }

    internal void Invoke(Action<Delegate> invoke)
    {
        List<Delegate> actions = [];
        lock (_subscriptions)
        {
            _subscriptions.RemoveAll(subscription => !subscription.TryGetAction(out _));
            foreach (var subscription in _subscriptions)
            {
                if (subscription.TryGetAction(out var action))
                {
                    actions.Add(action);
                }
            }
        }

        foreach (var action in actions)
        {
            invoke(action);
        }
    }

    private sealed class Subscription
    {
        private readonly Delegate? _strongAction;
        private readonly WeakReference? _target;
        private readonly MethodInfo _method;
        private readonly Type _delegateType;

        public Subscription(Delegate action, bool keepAlive)
        {
            _method = action.Method;
            _delegateType = action.GetType();
            if (keepAlive || action.Target is null)
            {
                _strongAction = action;
            }
            else
            {
                _target = new WeakReference(action.Target);
            }
        }

        public bool TryGetAction(out Delegate action)
        {
            if (_strongAction is not null)
            {
                action = _strongAction;
                return true;
            }

            var target = _target!.Target;
            action = target is null ? null! : Delegate.CreateDelegate(_delegateType, target, _method);
            return target is not null;
        }
    }
}

public class PubSubEvent : EventBase
{
    public void Subscribe(Action action, bool keepSubscriberReferenceAlive = false) => Add(action, keepSubscriberReferenceAlive);

    public void Publish() => Invoke(action => ((Action)action)());
}

public class PubSubEvent<TPayload> : EventBase
{
    public void Subscribe(Action<TPayload> action, bool keepSubscriberReferenceAlive = false) => Add(action, keepSubscriberReferenceAlive);

    public void Publish(TPayload payload) => Invoke(action => ((Action<TPayload>)action)(payload));
}
