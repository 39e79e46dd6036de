/*
 * Reports, during the wait between failed scan rounds, the devices found in the last round along
 * with the remaining-wait count from EventCaller.
 */
using Lorronix.Applications.Discovery;

namespace Lorronix.Monitor.Library.Discover.Events;

public class ScanWaitEventArgs : EventArgs
{
  public IEnumerable<(DeviceResult, bool, bool)> Devices { get; }
  public int SecondsRemaining { get; }

  public ScanWaitEventArgs(IEnumerable<(DeviceResult, bool, bool)> devices, int secondsRemaining)
  {
    // Keeps the same list reference that AutoDiscover clears once the wait ends.
    Devices = devices;
    SecondsRemaining = secondsRemaining;
  }
}
