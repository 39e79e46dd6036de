/*
 * Settings for file handling: data paths, the zip compression ratio limit and a callback that
 * gives the application version.
 */
using System.ComponentModel.DataAnnotations;

namespace Lorronix.Library.File.Files;

public class FileOptions
{
    [Required]
    public required String UserDataPath { get; set; }

    [Required]
    public required String ApplicationDataPath { get; set; }

    [Required]
    public required Double? MaximumCompressionRatio { get; set; }

    [Required]
    public required Func<IServiceProvider, String> ApplicationVersionProvider { get; set; }
}
