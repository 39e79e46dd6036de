/*
 * Adds HubConnection helpers that reach private internals by reflection: one encodes an invocation
 * with the connection's own protocol to measure or cap its size, another names the active
 * transport.
 */
using Microsoft.AspNetCore.Http.Connections.Client;
using Microsoft.AspNetCore.SignalR.Protocol;
using System.Buffers;
using System.Reflection;

namespace Microsoft.AspNetCore.SignalR.Client
{
    public static class HubConnectionExtensions
    {
        public static bool MaximumMessageSizeReached(
            this HubConnection hubConnection,
            string invocationId,
            string target,
            object[] arguments,
            int maximumMessageSize)
        {
            // Strictly greater, so a 1024-byte message with a limit of 1024 is not over.
            return InvocationMessageByteCount(hubConnection, invocationId, target, arguments) > maximumMessageSize;
        }

        public static int InvocationMessageByteCount(
            this HubConnection hubConnection,
            string invocationId,
            string target,
            object[] arguments)
        {
            // Relies on a private instance field named _protocol that holds an IHubProtocol.
            var hubProtocol = hubConnection.GetType().GetField("_protocol", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(hubConnection) as IHubProtocol;
            var message = new InvocationMessage(invocationId, target, arguments);
            // Encodes into an in-memory buffer only, so nothing is sent.
            var writer = new ArrayBufferWriter<byte>();
            hubProtocol!.WriteMessage(message, writer);
            return writer.WrittenCount;
        }

        public static string? GetCurrentTransport(this HubConnection hubConnection)
        {
            // Walks _state, then its current connection state, then its Connection, and any
            // missing step yields null.
            var stateField = hubConnection.GetType().GetField("_state", BindingFlags.Instance | BindingFlags.NonPublic);
            var state = stateField?.GetValue(hubConnection);
            var current = state?.GetType().GetProperty("CurrentConnectionStateUnsynchronized", BindingFlags.Instance | BindingFlags.Public)?.GetValue(state);
            var connection = current?.GetType().GetProperty("Connection", BindingFlags.Instance | BindingFlags.Public)?.GetValue(current);
            // Null unless the connection is an HttpConnection; otherwise the transport's class
            // name.
            return (connection as HttpConnection)?.Transport.GetType().Name;
        }
    }
}
