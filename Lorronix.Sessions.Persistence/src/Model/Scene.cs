using System.ComponentModel.DataAnnotations;

using JetBrains.Annotations;

namespace Lorronix.Sessions.Persistence.Model;

/// <summary>
/// A scene of a session; SessionId holds the session row's Id.
/// </summary>
public class Scene
{
  [UsedImplicitly] public int Id { get; set; }
  [UsedImplicitly] public int SessionId { get; set; }
  [Required] [UsedImplicitly] public string Identifier { get; set; }
  [Required] [UsedImplicitly] public string FileName { get; set; }
  [Required] [UsedImplicitly] public string Name { get; set; }
  [Required] [UsedImplicitly] public string Version { get; set; }
}
