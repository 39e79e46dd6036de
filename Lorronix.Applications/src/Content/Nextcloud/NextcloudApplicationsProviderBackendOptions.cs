/*
 * Options that switch the Nextcloud application backend on or off.
 */
using System.ComponentModel.DataAnnotations;

namespace Lorronix.Applications.Content.Nextcloud;

public class NextcloudApplicationsProviderBackendOptions
{
    [Required]
    public bool Enabled { get; set; }
}
