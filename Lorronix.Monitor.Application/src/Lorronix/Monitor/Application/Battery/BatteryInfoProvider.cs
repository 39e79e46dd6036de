/*
 * Reports the battery charge as a whole percentage and whether mains power is connected, read
 * fresh from Windows power status on each access.
 */
using System.Windows.Forms;
using Lorronix.Monitor.Library.Battery;


namespace Lorronix.Monitor.Application.Battery;


internal sealed class BatteryInfoProvider : IBatteryInfoProvider
{
    #region Public properties
    /// <summary>
    /// The charge arrives as a fraction, so 0.42 becomes 42.
    /// </summary>
    public int Level => Convert.ToInt32(SystemInformation.PowerStatus.BatteryLifePercent * 100);

    public bool Plugged => SystemInformation.PowerStatus.PowerLineStatus == PowerLineStatus.Online;
    #endregion
}
