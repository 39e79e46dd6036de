/*
 * User options holding the application locale name; validation marks it required.
 */
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Applications.Localization
{
    [ExcludeFromCodeCoverage]
    public class ApplicationLocaleUserOptions
    {
        [Required]
        public string Locale { get; set; } = null!;
    }
}
