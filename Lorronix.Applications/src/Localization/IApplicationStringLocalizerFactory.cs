/*
 * Builds one string localizer from a caller-supplied sequence of locale names.
 */
using Microsoft.Extensions.Localization;

namespace Lorronix.Applications.Localization
{
    public interface IApplicationStringLocalizerFactory
    {
        IStringLocalizer Create(IEnumerable<string> availableLocales);
    }
}
