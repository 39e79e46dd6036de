/*
 * Token settings. Expires and NotBefore are nullable, so a missing value stays null, which
 * [Required] rejects, instead of becoming zero. Both count days.
 */
using System.ComponentModel.DataAnnotations;

namespace Lorronix.Library.Services.Communication;

public class TokenConfiguration
{
    [Required]
    public string SecretKey { get; set; }

    [Required]
    public string Issuer { get; set; }

    [Required]
    public string Audience { get; set; }

    [Required]
    public int? Expires { get; set; }

    [Required]
    public int? NotBefore { get; set; }
}
