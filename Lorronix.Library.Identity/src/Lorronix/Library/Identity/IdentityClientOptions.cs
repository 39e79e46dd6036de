/*
 * Client registration values sent to the identity server; only ClientId is marked Required.
 */
using System.ComponentModel.DataAnnotations;

namespace Lorronix.Library.Identity;

public class IdentityClientOptions
{
    [Required]
    public string ClientId { get; set; }

    public string Scope { get; set; }
}
