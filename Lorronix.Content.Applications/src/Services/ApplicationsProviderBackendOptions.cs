/*
 * Configures one applications backend: which platform's files it selects and whether
 * ApplicationsProvider queries it at all.
 */
using System.ComponentModel.DataAnnotations;
using Lorronix.Metadata.Applications;

namespace Lorronix.Content.Applications.Services
{
    public class ApplicationsProviderBackendOptions
    {
        [Required]
        public ApplicationMetadata.PlatformType Platform { get; set; }

        [Required]
        public bool Enabled { get; set; }
    }
}
