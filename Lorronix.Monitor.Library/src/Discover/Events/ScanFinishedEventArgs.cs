/*
 * Passes the devices of a finished scan round, each paired with its equipment flag and server
 * flag.
 */
using Lorronix.Applications.Discovery;

namespace Lorronix.Monitor.Library.Discover.Events;

public class ScanFinishedEventArgs : EventArgs
{

  public IEnumerable<(DeviceResult, bool, bool)> Devices { get; }

  public ScanFinishedEventArgs(IEnumerable<(DeviceResult, bool, bool)> devices)
  {
    // Stores the caller's collection itself; AutoDiscover passes its live list, which it clears
    // after a failed round's wait.
    Devices = devices;
  }
}
