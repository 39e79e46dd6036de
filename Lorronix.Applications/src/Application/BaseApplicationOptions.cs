/*
 * Base for options classes that need user data, application data and logs paths; Required
 * validation rejects a missing, empty or whitespace-only value.
 */
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel.DataAnnotations;

namespace Lorronix.Applications.Application;

[ExcludeFromCodeCoverage]
public abstract class BaseApplicationOptions
{
    [Required]
    public string UserDataPath { get; set; } = null!;

    [Required]
    public string ApplicationDataPath { get; set; } = null!;

    [Required]
    public string LogsPath { get; set; } = null!;
}
