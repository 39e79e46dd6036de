/*
 * One networking server entry: a transport name, SignalR by default, and its URLs.
 */
namespace Lorronix.Sessions.Server.Configuration;

public class NetworkingServerDefinition
{
    public string Transport { get; set; } = "SignalR";
    public IList<Uri> Urls { get; set; } = [];
}
