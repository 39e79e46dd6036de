/*
 * Client request to create a session; the session id is optional and the application is required.
 */
using System.ComponentModel.DataAnnotations;

namespace Lorronix.Sessions.Server.Model;

public class SessionCreateRequestModel
{
    public string? SessionId { get; set; }

    public string? Description { get; set; }

    [Required]
    public Application Application { get; set; }

    public IList<Scene>? Scenes { get; set; }

    public int? DefaultSceneIndex { get; set; }
}
