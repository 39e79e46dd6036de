/*
 * Server lifecycle states; client messages are sent only in Started.
 */
namespace Lorronix.Applications.Server;

public enum ServerStatus
{
    Starting,
    Started,
    Stopping,
    Stopped
}
