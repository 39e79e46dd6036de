using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Communication.Constants;

/// <summary>
/// Names for commands.
/// </summary>
[ExcludeFromCodeCoverage]
public static class CommandNames
{
    /// <summary>
    /// The launch process command name.
    /// </summary>
    /// <remarks>Value: <c>LaunchProcess</c>.</remarks>
    public const string LaunchProcess = nameof(LaunchProcess);

    /// <summary>
    /// The status changed command name.
    /// </summary>
    /// <remarks>Value: <c>StatusChanged</c>.</remarks>
    public const string StatusChanged = nameof(StatusChanged);

    /// <summary>
    /// The close process command name.
    /// </summary>
    /// <remarks>Value: <c>CloseProcess</c>.</remarks>
    public const string CloseProcess = nameof(CloseProcess);

    /// <summary>
    /// The kill process command name.
    /// </summary>
    /// <remarks>Value: <c>KillProcess</c>.</remarks>
    public const string KillProcess = nameof(KillProcess);

    /// <summary>
    /// The load scene command name.
    /// </summary>
    /// <remarks>Value: <c>LoadScene</c>.</remarks>
    public const string LoadScene = nameof(LoadScene);

    /// <summary>
    /// The load lobby command name.
    /// </summary>
    /// <remarks>Value: <c>LoadLobby</c>.</remarks>
    public const string LoadLobby = nameof(LoadLobby);

    /// <summary>
    /// The battery update name.
    /// </summary>
    /// <remarks>Value: <c>BatteryUpdate</c>.</remarks>
    public const string BatteryUpdate = nameof(BatteryUpdate);

    /// <summary>
    /// The transform update name.
    /// </summary>
    /// <remarks>Value: <c>TransformUpdate</c>.</remarks>
    public const string TransformUpdate = nameof(TransformUpdate);

    /// <summary>
    /// The prop status changed command name.
    /// </summary>
    /// <remarks>Value: <c>PropStatusChanged</c>.</remarks>
    public const string PropStatusChanged = nameof(PropStatusChanged);

    /// <summary>
    /// The prop transform update command name.
    /// </summary>
    /// <remarks>Value: <c>PropTransformUpdate</c>.</remarks>
    public const string PropTransformUpdate = nameof(PropTransformUpdate);

    /// <summary>
    /// The equipment added command name.
    /// </summary>
    /// <remarks>Value: <c>EquipmentAdded</c>.</remarks>
    public const string EquipmentAdded = nameof(EquipmentAdded);

    /// <summary>
    /// The equipment changed command name.
    /// </summary>
    /// <remarks>Value: <c>EquipmentChanged</c>.</remarks>
    public const string EquipmentChanged = nameof(EquipmentChanged);

    /// <summary>
    /// The equipment removed command name.
    /// </summary>
    /// <remarks>Value: <c>EquipmentRemoved</c>.</remarks>
    public const string EquipmentRemoved = nameof(EquipmentRemoved);

    /// <summary>
    /// The equipment multiple server enabled command name.
    /// </summary>
    /// <remarks>Value: <c>EquipmentMultipleServerEnabled</c>.</remarks>
    public const string EquipmentMultipleServerEnabled = nameof(EquipmentMultipleServerEnabled);

    /// <summary>
    /// The client connected command name.
    /// </summary>
    /// <remarks>Value: <c>ClientConnected</c>.</remarks>
    public const string ClientConnected = nameof(ClientConnected);

    /// <summary>
    /// The client disconnected command name.
    /// </summary>
    /// <remarks>Value: <c>ClientDisconnected</c>.</remarks>
    public const string ClientDisconnected = nameof(ClientDisconnected);

    /// <summary>
    /// The client connection refused command name.
    /// </summary>
    /// <remarks>Value: <c>ClientConnectionRefused</c>.</remarks>
    public const string ClientConnectionRefused = nameof(ClientConnectionRefused);

    /// <summary>
    /// The restart command name.
    /// </summary>
    /// <remarks>Value: <c>Restart</c>.</remarks>
    public const string Restart = nameof(Restart);

    /// <summary>
    /// The shutdown command name.
    /// </summary>
    /// <remarks>Value: <c>Shutdown</c>.</remarks>
    public const string Shutdown = nameof(Shutdown);

    /// <summary>
    /// The exit session command name.
    /// </summary>
    /// <remarks>Value: <c>ExitSession</c>.</remarks>
    public const string ExitSession = nameof(ExitSession);

    /// <summary>
    /// The disconnect command name.
    /// </summary>
    /// <remarks>Value: <c>Disconnect</c>.</remarks>
    public const string Disconnect = nameof(Disconnect);
}
