/*
 * Admin view of a session: numeric Id and string SessionId.
 */
namespace Lorronix.Sessions.Server.Sessions.Entities.Admin;

public class Session
{
   public int Id { get; set; }

   public required string SessionId { get; set; }
}
