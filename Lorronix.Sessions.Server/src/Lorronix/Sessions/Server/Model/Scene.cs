/*
 * Describes one scene file; every field is required, so model validation rejects any missing
 * value.
 */
using System.ComponentModel.DataAnnotations;

namespace Lorronix.Sessions.Server.Model;

public class Scene
{
    [Required]
    public string Identifier { get; set; }

    [Required]
    public string FileName { get; set; }

    [Required]
    public string Name { get; set; }

    [Required]
    public string Version { get; set; }
}
