/*
 * Login request body; Required marks a missing machine name or client id as invalid during model
 * validation.
 */
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Applications.Server.ViewModels;

[ExcludeFromCodeCoverage]
public class LoginViewModel
{
    [Required]
    public string? MachineName { get; set; }

    [Required]
    public string? ClientId { get; set; }
}
