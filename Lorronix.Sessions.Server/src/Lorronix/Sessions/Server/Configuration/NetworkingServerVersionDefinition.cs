/*
 * Pairs a version string with a transport name, SignalR by default, and a list of server
 * definitions.
 */
namespace Lorronix.Sessions.Server.Configuration;

public class NetworkingServerVersionDefinition
{
    public string Version { get; set; } = string.Empty;
    public string Transport { get; set; } = "SignalR";
    public IList<NetworkingServerDefinition> Servers { get; set; } = [];
}
