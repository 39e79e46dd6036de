/*
 * Entity row for one audit entry: the acting user and organization, a timestamp, and a Data
 * payload.
 */
using System.ComponentModel.DataAnnotations;

using JetBrains.Annotations;

namespace Lorronix.Sessions.Persistence.Model;

public class AuditLog
{
  [UsedImplicitly] public int Id { get; set; }
  [Required] [UsedImplicitly] public required string OrganizationId { get; set; }
  [Required] [UsedImplicitly] public required string UserId { get; set; }
  [Required] [UsedImplicitly] public required DateTime DateTime { get; set; }
  /// <summary>
  /// Its database column type is set per provider in SessionsDbContext.
  /// </summary>
  [Required] [UsedImplicitly] public required string Data { get; set; }
}
