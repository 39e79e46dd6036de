/*
 * Holds the token settings: authentication scheme name, secret key, algorithm, issuer, audience
 * and the integer Expires and NotBefore values. Each property is nullable and marked Required, so
 * data-annotation validation fails on any unset value.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.Extensions.Options;

namespace Lorronix.Sessions.Server.Configuration;

public class TokenConfiguration
{
    [Required]
    public string? AuthenticationScheme { get; set; }

    [Required]
    public string? SecretKey { get; set; }

    [Required]
    public string? Algorithm { get; set; }

    [Required]
    public string? Issuer { get; set; }

    [Required]
    public string? Audience { get; set; }

    [Required]
    public int? Expires { get; set; }

    [Required]
    public int? NotBefore { get; set; }
}
