using Lorronix.Monitor.Library.Discover.Events;

namespace Lorronix.Monitor.Library.Discover;

/// <summary>
///     Defines an auto discover to network services.
/// </summary>
public interface IAutoDiscover
{   
    /// <summary>
    ///     Event raised when the scan has been started.
    /// </summary>
    event EventHandler OnScanStarted;

    /// <summary>
    ///     Event raised when a scan error has occured.
    /// </summary>
    event EventHandler<ScanErrorEventArgs> OnScanError;

    /// <summary>
    ///     Event raised when the scan has finished.
    /// </summary>
    event EventHandler<ScanFinishedEventArgs> OnScanFinished;

    /// <summary>
    /// Uses ScanWaitEventArgs, like the matching event on IEquipmentCommunicationHandler.
    /// </summary>
    event EventHandler<ScanWaitEventArgs> OnScanWait;

    /// <summary>
    ///     Searches servers available in the network.
    /// </summary>
    Task<(string, int)> SearchServer(CancellationToken cancellationToken);
}
