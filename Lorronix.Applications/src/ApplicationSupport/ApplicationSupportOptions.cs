/*
 * Binds the per-engine support ranges; each range holds three version bounds as strings that the
 * checker parses later.
 */
using Microsoft.Extensions.Options;
using System.ComponentModel.DataAnnotations;
using Lorronix.Metadata.Applications;

namespace Lorronix.Applications.ApplicationSupport;

public class ApplicationSupportOptions
{
    /// <summary>
    /// ValidateEnumeratedItems extends validation to each entry's own Required attributes, so an
    /// entry that lacks its engine or a bound fails.
    /// </summary>
    [Required]
    [ValidateEnumeratedItems]
    public EngineSupport[] Engines { get; set; } = null!;

    public class EngineSupport
    {
        [Required]
        public ApplicationMetadata.EngineType? Engine { get; set; }

        /// <summary>
        /// Required rejects missing or blank strings but not malformed versions, which throw only
        /// when parsed.
        /// </summary>
        [Required]
        public string ExtendedSupportMinimumApplicationLorronixVersion { get; set; } = null!;

        [Required]
        public string SupportedMinimumApplicationLorronixVersion { get; set; } = null!;

        [Required]
        public string SupportedMaximumApplicationLorronixVersion { get; set; } = null!;
    }
}
