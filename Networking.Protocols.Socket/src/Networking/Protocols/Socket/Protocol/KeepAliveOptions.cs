/*
 * Keep-alive timing in seconds: dead-connection timeout and query interval.
 */
namespace Networking.Protocols.Socket.Protocol;

public class KeepAliveOptions {
    public int DeadTime { get; set; } = 200;
    public int KeepAliveInterval { get; set; } = 1;
}
