/*
 * Update payload that carries only the description, application, scenes and default scene index;
 * the application is required.
 */
using System.ComponentModel.DataAnnotations;

namespace Lorronix.Sessions.Server.Model;

public class SessionUpdateRequestModel
{
    public string? Description { get; set; }

    [Required]
    public Application Application { get; set; }

    public IList<Scene>? Scenes { get; set; }

    public int? DefaultSceneIndex { get; set; }
}
