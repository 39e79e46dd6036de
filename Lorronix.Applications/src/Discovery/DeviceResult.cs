/*
 * Immutable result of a device search holding host, port and machine name. ToString formats them
 * as, for example, "[Host = h] [Port = 80] [MachineName = m]", and a null port prints as empty.
 */
namespace Lorronix.Applications.Discovery;

public class DeviceResult
{
    public string? Host { get; }

    public int? Port { get; }

    public string? MachineName { get; }

    public DeviceResult(
        string? host,
        int? port,
        string machineName)
    {
        Host = host;
        Port = port;
        MachineName = machineName;
    }

    public override string ToString()
    {
        return $"[Host = {Host}] [Port = {Port}] [MachineName = {MachineName}]";
    }
}
