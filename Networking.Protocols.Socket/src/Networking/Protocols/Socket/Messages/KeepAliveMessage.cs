/*
 * Keep-alive payload; IsQuery true marks a request, false the reply.
 */
using Networking.Messages;

namespace Networking.Protocols.Socket.Messages;

public class KeepAliveMessage : IMessage
{
    public bool IsQuery { get; set; }
}
