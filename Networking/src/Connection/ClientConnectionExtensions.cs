/*
 * Turns the event-based Connect of an INetworkConnection into an awaitable task. One completion
 * source is settled by whichever comes first: the OnConnected handler, the OnError handler, or
 * cancellation of the token. Each path uses a TrySet call, so later attempts do nothing.
 */
namespace Networking.Connection
{
    public static class ClientConnectionExtensions
    {
        public static async Task Connect(
            this IClientConnection clientConnection,
            Uri uri,
            CancellationToken cancellationToken)
        {
            var tcs = new TaskCompletionSource<bool>();

            // If the token is already cancelled, Register runs this at once, so the await throws
            // even though Connect is still called.
            cancellationToken.Register(() =>
            {
                tcs.TrySetCanceled(CancellationToken.None);
            });

            // Declared as null first so each lambda can unsubscribe both handlers, including
            // itself.
            EventHandler callback = null;
            EventHandler<Events.ConnectionErrorEventArgs> errorCallback = null;

            callback = (sender, e) =>
            {
                if (sender is INetworkConnection networkConnection)
                {
                    networkConnection.OnConnected -= callback;
                    networkConnection.OnError -= errorCallback;
                }
                tcs.TrySetResult(true);
            };

            errorCallback = (sender, e) =>
            {
                if (sender is INetworkConnection networkConnection)
                {
                    networkConnection.OnConnected -= callback;
                    networkConnection.OnError -= errorCallback;
                }
                tcs.TrySetException(e.Exception);
            };

            // Handlers are attached before Connect, so an event raised during that call is still
            // caught; a null Connection throws here.
            clientConnection.Connection.OnConnected += callback;
            clientConnection.Connection.OnError += errorCallback;

            clientConnection.Connection.Connect(uri);

            await tcs.Task;
        }
    }
}
