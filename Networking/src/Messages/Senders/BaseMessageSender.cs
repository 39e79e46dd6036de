/*
 * Request/reply helper for senders. A subclass creates a TaskCompletionSource, calls SetCallbacks
 * to subscribe to the current connection's message and error events, then calls SendMessage and
 * awaits the task. Each incoming message is deserialized. The first one of type T that passes the
 * optional check completes the task and unsubscribes both handlers, while other messages are
 * ignored and leave them attached. A connection error unsubscribes both and faults the task. All
 * subscription and removal go through whatever connection the provider reports as current at that
 * moment.
 */
using Networking.Connection;
using Networking.Connection.Events;
using Networking.Serialization;

namespace Networking.Messages.Senders;

public abstract class BaseMessageSender
{
    protected readonly ICurrentConnectionProvider _currentConnectionProvider;
    private readonly IMessageProcessor _messageProcessor;
    private readonly IMessageSerializationProvider _messageSerializationProvider;

    protected BaseMessageSender(ICurrentConnectionProvider currentConnectionProvider,
        IMessageProcessor messageProcessor, IMessageSerializationProvider messageSerializationProvider)
    {
        _currentConnectionProvider = currentConnectionProvider;
        _messageProcessor = messageProcessor;
        _messageSerializationProvider = messageSerializationProvider;
    }

    protected void SetCallbacks<T>(TaskCompletionSource<T> tcs)
    {
        // Declared as null first so each lambda can capture both delegates and remove itself and
        // its partner later.
        EventHandler<MessageReceivedEventArgs>? callback = null;
        EventHandler<ConnectionErrorEventArgs>? errorCallback = null;

        callback = (_, e) => SafeSetResult(callback!, errorCallback!, e.Message, tcs);
        errorCallback = (_, e) => SafeSetException(callback!, errorCallback!, e.Exception, tcs);

        // CurrentConnection must be set when subscribing; the null-forgiving operator only
        // silences the compiler.
        _currentConnectionProvider.CurrentConnection!.Connection.OnMessageReceived += callback;
        _currentConnectionProvider.CurrentConnection.Connection.OnError += errorCallback;
    }

    protected void SetCallbacks<T>(TaskCompletionSource<T> tcs, Func<T, bool> checkCallback)
    {
        EventHandler<MessageReceivedEventArgs>? callback = null;
        EventHandler<ConnectionErrorEventArgs>? errorCallback = null;

        // The check lets a caller match a reply to its own request, for example by comparing an
        // Id.
        callback = (_, e) => SafeSetResult(callback!, errorCallback!, e.Message, tcs, checkCallback);
        errorCallback = (_, e) => SafeSetException(callback!, errorCallback!, e.Exception, tcs);

        _currentConnectionProvider.CurrentConnection!.Connection.OnMessageReceived += callback;
        _currentConnectionProvider.CurrentConnection.Connection.OnError += errorCallback;
    }

    private void SafeSetResult<T>(EventHandler<MessageReceivedEventArgs> callback,
        EventHandler<ConnectionErrorEventArgs> errorCallback, byte[] bytes, TaskCompletionSource<T> tcs)
    {
        SafeSetResult(callback, errorCallback, bytes, tcs, null);
    }

    private void SafeSetResult<T>(EventHandler<MessageReceivedEventArgs> callback,
        EventHandler<ConnectionErrorEventArgs> errorCallback, byte[] bytes, TaskCompletionSource<T> tcs,
        Func<T, bool>? checkCallback)
    {
        try
        {
            var message = _messageSerializationProvider.GetMessage(bytes);
            // A message of another type, or one the check rejects, leaves the task pending and the
            // handlers attached.
            if (message is T typedMessage && (checkCallback == null || checkCallback.Invoke(typedMessage)))
            {
                // Removal targets the connection current at reply time; if there is none, nothing
                // is removed.
                if (_currentConnectionProvider.CurrentConnection?.Connection != null)
                {
                    _currentConnectionProvider.CurrentConnection.Connection.OnMessageReceived -= callback;
                    _currentConnectionProvider.CurrentConnection.Connection.OnError -= errorCallback;
                }

                // TrySetResult makes a second matching message after completion a no-op instead of
                // an exception.
                _ = tcs.TrySetResult(typedMessage);
            }
        }
        catch (Exception e)
        {
            // A deserialization or check exception faults the awaiting task.
            tcs.TrySetException(e);
        }
    }

    private void SafeSetException<T>(EventHandler<MessageReceivedEventArgs> callback,
        EventHandler<ConnectionErrorEventArgs> errorCallback, Exception e, TaskCompletionSource<T> tcs)
    {
        if (_currentConnectionProvider.CurrentConnection?.Connection != null)
        {
            _currentConnectionProvider.CurrentConnection.Connection.OnMessageReceived -= callback;
            _currentConnectionProvider.CurrentConnection.Connection.OnError -= errorCallback;
        }
        // TrySetException keeps a later error after completion from throwing.
        tcs.TrySetException(e);
    }

    protected void SendMessage<TMessage>(TMessage message)
        where TMessage : IMessage
    {
        // The processor drops a message sent while disconnected, and no reply would ever come.
        if (!_currentConnectionProvider.CurrentConnection!.Connection.Connected)
        {
            throw new InvalidOperationException("Not connected.");
        }

        _messageProcessor.SendMessage(_currentConnectionProvider.CurrentConnection!, message);
    }
}
