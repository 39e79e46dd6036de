/*
 * Collects command names as const strings, each spelled the same as its field. Because they are
 * const, each value is compiled into every assembly that reads it. A changed value therefore
 * reaches other assemblies only once they are rebuilt.
 */
namespace Lorronix.Communication.Constants;

/// <summary>
/// Unlike the other constant classes here, this one carries no ExcludeFromCodeCoverage attribute,
/// so coverage tools still count it.
/// </summary>
public static class CommandNames
{
    public const string LaunchProcess = "LaunchProcess";

    public const string StatusChanged = "StatusChanged";

    public const string CloseProcess = "CloseProcess";

    public const string KillProcess = "KillProcess";

    public const string LoadScene = "LoadScene";

    public const string LoadLobby = "LoadLobby";

    public const string BatteryUpdate = "BatteryUpdate";

    public const string TransformUpdate = "TransformUpdate";

    public const string PropStatusChanged = "PropStatusChanged";

    public const string PropTransformUpdate = "PropTransformUpdate";

    public const string EquipmentAdded = "EquipmentAdded";

    public const string EquipmentChanged = "EquipmentChanged";

    public const string EquipmentRemoved = "EquipmentRemoved";

    public const string EquipmentMultipleServerEnabled = "EquipmentMultipleServerEnabled";

    public const string ClientConnected = "ClientConnected";

    public const string ClientConnectionRefused = "ClientConnectionRefused";

    public const string ClientDisconnected = "ClientDisconnected";

    public const string Restart = "Restart";

    public const string Shutdown = "Shutdown";

    public const string Disconnect = "Disconnect";
}
