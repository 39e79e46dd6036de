/*
 * Exposes a battery charge level and a plugged-in flag.
 */
namespace Lorronix.Monitor.Library.Battery;

public interface IBatteryInfoProvider
{
    public int Level { get; }
    public bool Plugged { get; }
}
