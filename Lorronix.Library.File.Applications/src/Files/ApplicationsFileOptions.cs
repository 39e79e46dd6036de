/*
 * Options for the applications folder; the %ApplicationDataPath% default is expanded during
 * post-configuration.
 */
using System.ComponentModel.DataAnnotations;

namespace Lorronix.Library.File.Applications.Files;

public class ApplicationsFileOptions
{
    [Required]
    public string ApplicationsPath { get; set; } = "%ApplicationDataPath%/applications";
}
