/*
 * Options holding the registry path used by storage; validation requires it.
 */
using System.ComponentModel.DataAnnotations;

namespace Lorronix.Applications.Storage;

public class StorageOptions
{
    [Required]
    public string RegistryPath { get; set; } = null!;
}
