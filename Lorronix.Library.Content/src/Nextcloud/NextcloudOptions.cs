using System.ComponentModel.DataAnnotations;

namespace Lorronix.Library.Content.Nextcloud;

/// <summary>
/// Nextcloud server settings ("Content:Nextcloud").
/// </summary>
public class NextcloudOptions
{
    [Required]
    public Uri Url { get; set; }
}
