/*
 * Entity row describing one networking session: its owning user and organization, creation and
 * last-activity times, host URL and optional server, connection cap, region and default scene.
 */
using System.ComponentModel.DataAnnotations;

using JetBrains.Annotations;

namespace Lorronix.Sessions.Persistence.Model;

public class Session
{
  [UsedImplicitly] public int Id { get; set; }
  /// <summary>
  /// SessionId is a string identifier kept alongside the integer key Id.
  /// </summary>
  [Required] [UsedImplicitly] public string SessionId { get; set; }
  [Required] [UsedImplicitly] public DateTime Date { get; set; }
  [Required] [UsedImplicitly] public DateTime LastActivity { get; set; }
  [UsedImplicitly] public string? Description { get; set; }
  [Required] [UsedImplicitly] public string UserId { get; set; }
  [Required] [UsedImplicitly] public string OrganizationId { get; set; }
  [Required] [UsedImplicitly] public string NetworkingHostUrl { get; set; }
  [UsedImplicitly] public string? NetworkingServerId { get; set; }
  [UsedImplicitly] public int? MaxConnections { get; set; }
  [UsedImplicitly] public string? Region { get; set; }
  [UsedImplicitly] public int? DefaultSceneId { get; set; }
  [Required] [UsedImplicitly] public string Version { get; set; }
}
