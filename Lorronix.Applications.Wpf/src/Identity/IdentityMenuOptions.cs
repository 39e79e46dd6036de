/*
 * Options with two required settings; both stay null until configuration binding assigns them.
 */
using System.ComponentModel.DataAnnotations;

namespace Lorronix.Applications.Wpf.Identity;

public class IdentityMenuOptions
{
    [Required]
    public string AccountEndpoint { get; set; } = null!;
    [Required]
    public Uri PortalUrl { get; set; } = null!;
}
