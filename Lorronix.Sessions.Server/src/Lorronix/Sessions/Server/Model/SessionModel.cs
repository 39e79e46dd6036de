/*
 * Session data returned to clients. It matches the session record field for field, except that it
 * has no numeric database Id.
 */
using System.ComponentModel.DataAnnotations;

namespace Lorronix.Sessions.Server.Model;

public class SessionModel
{
    public string? SessionId { get; set; }

    public DateTime Date { get; set; }

    public string? Description { get; set; }

    public string? OrganizationId { get; set; }

    public string? UserId { get; set; }

    public string? NetworkingHostUrl { get; set; }

    public string? NetworkingServerId { get; set; }

    public int? MaxConnections { get; set; }

    public string? Region { get; set; }

    public string? Version { get; set; }

    /// <summary>
    /// Marked as required for validation, the same as on the session record.
    /// </summary>
    [Required]
    public Application Application { get; set; }

    public IList<Scene>? Scenes { get; set; }

    public int? DefaultSceneIndex { get; set; }
}
