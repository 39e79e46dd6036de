/*
 * Debug settings: an insecure-protocol switch plus an optional user name and password.
 */
namespace Lorronix.Sessions.Server.Configuration;

public class DebugOptions
{
    public bool AllowInsecureProtocol { get; set; }
    public string? UserName { get; set; }
    public string? Password { get; set; }
}
