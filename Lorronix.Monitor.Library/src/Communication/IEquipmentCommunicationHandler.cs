/*
 * An equipment-check contract whose four scan events have the same names and argument types as
 * those of IAutoDiscover; GetEquipment returns two flags.
 */
using Lorronix.Monitor.Library.Discover.Events;

namespace Lorronix.Monitor.Library.Communication;

public interface IEquipmentCommunicationHandler
{
    event EventHandler OnScanStarted;

    event EventHandler<ScanErrorEventArgs> OnScanError;

    event EventHandler<ScanFinishedEventArgs> OnScanFinished;

    event EventHandler<ScanWaitEventArgs> OnScanWait;

    Task CheckEquipmentStatus(string host, int port, CancellationToken cancellationToken);

    Task<(bool, bool)> GetEquipment(string resolvedHost, int resolvedPort, CancellationToken cancellationToken);
}
