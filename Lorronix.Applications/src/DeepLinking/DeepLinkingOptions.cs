/*
 * Holds the deep-link settings; each property is marked required, so data-annotation validation
 * rejects a missing value.
 */
using System.ComponentModel.DataAnnotations;

namespace Lorronix.Applications.DeepLinking;

public class DeepLinkingOptions
{
    [Required] 
    public string[] Args { get; set; } = null!;

    [Required]
    public string Scheme { get; set; } = null!;
    
    [Required]
    public string JoinSessionUrlTemplate { get; set; } = null!;
}
