/*
 * Admin view of an application recorded under a session, linked by integer SessionId.
 */
namespace Lorronix.Sessions.Server.Sessions.Entities.Admin;

public class Application
{
   public int Id { get; set; }

   public int SessionId { get; set; }

   public required string Identifier { get; set; }

   public required string Name { get; set; }

   public required string Version { get; set; }
}
