/*
 * Holds the identity server's base address; Url is marked Required.
 */
using System.ComponentModel.DataAnnotations;

namespace Lorronix.Library.Identity;

public class IdentityOptions
{
    [Required]
    public Uri Url { get; set; }
}
