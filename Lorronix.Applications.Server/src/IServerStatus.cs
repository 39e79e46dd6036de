/*
 * Shared server lifecycle status; ServerClientMessageSenderService sends only while it is Started.
 */
namespace Lorronix.Applications.Server;

public interface IServerStatus
{
    public ServerStatus Status { get; set; }
}
