/*
 * Holds the switch that turns identity-based authentication on or off.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.Extensions.Options;

namespace Lorronix.Sessions.Server.Configuration;

public class AuthenticationOptions
{
    [Required]
    public bool UseIdentity { get; set; }
}
