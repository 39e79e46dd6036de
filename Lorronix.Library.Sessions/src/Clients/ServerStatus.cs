/*
 * Enumerates server states; the members keep default numbering, so Started is zero.
 */
namespace Lorronix.Library.Sessions.Clients;

public enum ServerStatus
{
    Started,
    Stopped,
    Closed,
    Down,
    Error
}
