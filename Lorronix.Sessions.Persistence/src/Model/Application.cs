using System.ComponentModel.DataAnnotations;

using JetBrains.Annotations;

namespace Lorronix.Sessions.Persistence.Model;

/// <summary>
/// The application a session runs; one row per session, SessionId holds the session row's Id.
/// </summary>
public class Application
{
  [UsedImplicitly] public int Id { get; set; }
  [UsedImplicitly] public int SessionId { get; set; }
  [Required] [UsedImplicitly] public string Identifier { get; set; }
  [Required] [UsedImplicitly] public string Name { get; set; }
  [Required] [UsedImplicitly] public string Version { get; set; }
}
