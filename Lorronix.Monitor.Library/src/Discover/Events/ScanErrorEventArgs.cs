/*
 * Carries the remaining-wait count that EventCaller supplies while AutoDiscover waits to retry
 * after a scan error.
 */
namespace Lorronix.Monitor.Library.Discover.Events;

public class ScanErrorEventArgs : EventArgs
{


  public int SecondsRemaining { get; }

  public ScanErrorEventArgs(int secondsRemaining)
  {
    SecondsRemaining = secondsRemaining;
  }

}
