using System.ComponentModel.DataAnnotations;

namespace Lorronix.Library.Cache;

public class CacheOptions
{
    /// <summary>Directory the cached items' relative paths start from.</summary>
    [Required] public string Path { get; set; } = null!;
}
