/*
 * Immutable result of a device search holding a host, port and machine name. ToString formats all
 * three for logs.
 */
namespace Lorronix.Library.Discovery;

public class DeviceResult
{
    public string Host { get; }

    public int Port { get; }

    public string MachineName { get; }

    public DeviceResult(string host, int port, string machineName)
    {
        Host = host;
        Port = port;
        MachineName = machineName;
    }

    public override string ToString() => $"[Host = {Host}] [Port = {Port}] [MachineName = {MachineName}]";
}
