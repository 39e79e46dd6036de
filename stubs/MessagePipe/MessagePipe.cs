// Stand-in for the MessagePipe package (not served): in-process publish/subscribe with only the
// members that Networking.Protocols.Grpc.Server calls.
using MessagePipe;

namespace MessagePipe
{
    public interface IPublisher<in TMessage>
    {
        void Publish(TMessage message);
    }

    public interface ISubscriber<out TMessage>
    {
        /// <summary>
        /// This takes a plain Action, while MessagePipe's ISubscriber takes an IMessageHandler plus
        /// filters and offers Action handlers through extension methods.
        /// </summary>
        IDisposable Subscribe(Action<TMessage> handler);
    }

    /// <summary>
    /// One broker per message type holds the handlers; publishers and subscribers of that type share it.
    /// </summary>
    internal sealed class MessageBroker<TMessage>
    {
        private readonly object _gate = new();
        private Action<TMessage>[] _handlers = [];

        public void Publish(TMessage message)
        {
            foreach (var handler in Volatile.Read(ref _handlers))
            {
                handler(message);
            }
        }

        public IDisposable Subscribe(Action<TMessage> handler)
        {
            lock (_gate)
            {
                _handlers = [.. _handlers, handler];
            }

            return new Subscription(() =>
            {
                lock (_gate)
                {
                    _handlers = _handlers.Where(h => h != handler).ToArray();
                }
            });
        }

        private sealed class Subscription(Action unsubscribe) : IDisposable
        {
            private Action? _unsubscribe = unsubscribe;

            public void Dispose() => Interlocked.Exchange(ref _unsubscribe, null)?.Invoke();
        }
    }

    internal sealed class Publisher<TMessage>(MessageBroker<TMessage> broker) : IPublisher<TMessage>
    {
        public void Publish(TMessage message) => broker.Publish(message);
    }

    internal sealed class Subscriber<TMessage>(MessageBroker<TMessage> broker) : ISubscriber<TMessage>
    {
        public IDisposable Subscribe(Action<TMessage> handler) => broker.Subscribe(handler);
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    public static class MessagePipeServiceCollectionExtensions
    {
        /// <summary>
        /// This takes no options and registers only these three services, while MessagePipe's
        /// AddMessagePipe accepts configuration and registers many more.
        /// </summary>
        public static IServiceCollection AddMessagePipe(this IServiceCollection services)
        {
            services.AddSingleton(typeof(MessageBroker<>));
            services.AddSingleton(typeof(IPublisher<>), typeof(Publisher<>));
            services.AddSingleton(typeof(ISubscriber<>), typeof(Subscriber<>));
            return services;
        }
    }
}
