/*
 * Holds the registry path, which data-annotation validation requires to be set.
 */
using System.ComponentModel.DataAnnotations;

namespace Lorronix.Applications.Storage;

public class StorageConfiguration
{
    [Required]
    public string RegistryPath { get; set; }
}
