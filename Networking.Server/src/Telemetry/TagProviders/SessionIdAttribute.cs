namespace Networking.Server.Telemetry.TagProviders;

/// <summary>
/// Marks a parameter that carries a session id.
/// </summary>
[AttributeUsage(AttributeTargets.Parameter)]
public sealed class SessionIdAttribute : Attribute
{
}
