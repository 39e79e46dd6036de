/*
 * Token settings bound from configuration; every property is nullable and marked Required so
 * data-annotation validation rejects a missing value.
 */
using System.ComponentModel.DataAnnotations;

namespace Lorronix.Applications.Server.Tokens;

public class TokenConfiguration
{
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
