/*
 * Wraps a raw byte payload; Data stays null until assigned.
 */
namespace Networking.Protocols.SignalR.Shared;

public class Message
{
    public byte[] Data { get; set; }
}
