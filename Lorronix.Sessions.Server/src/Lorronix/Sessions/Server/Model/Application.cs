/*
 * Application identity sent with sessions; validation requires all three fields.
 */
using System.ComponentModel.DataAnnotations;

namespace Lorronix.Sessions.Server.Model;

public class Application
{
    [Required]
    public string Identifier { get; set; }

    [Required]
    public string Name { get; set; }

    [Required]
    public string Version { get; set; }
}
