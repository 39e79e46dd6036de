/*
 * Tag names for session telemetry; they are settable, and providers read them on each call.
 */
namespace Networking.Server.Telemetry;

public static class PropertyNames
{
    public static string SessionIdPropertyName { get; set; } = "Session.Id";
    public static string SessionDurationPropertyName { get; set; } = "Session.Duration";
}
