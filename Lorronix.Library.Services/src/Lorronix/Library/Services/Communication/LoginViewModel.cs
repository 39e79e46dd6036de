/*
 * Login request body whose two required fields, MachineName and Type, become claims in the issued
 * token.
 */
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Library.Services.Communication;

[ExcludeFromCodeCoverage]
public class LoginViewModel
{
    [Required]
    public string MachineName { get; set; }

    [Required]
    public string Type { get; set; }
}
