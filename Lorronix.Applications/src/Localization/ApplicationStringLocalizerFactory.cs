/*
 * Creates application string localizers for the standard localization factory interface and for
 * the project's own factory interfaces, and all of them share the factory's culture provider. The
 * resource type, base name and location arguments are ignored. Those overloads build a localizer
 * whose only available locale is the current UI culture's name at creation time; for example, with
 * fr-FR current, the list is just "fr-FR".
 */
using System.Globalization;

using Microsoft.Extensions.Localization;

using Lorronix.Library.Core.Utilities;
using Lorronix.Library.Localization;

namespace Lorronix.Applications.Localization;

internal sealed class ApplicationStringLocalizerFactory : IApplicationStringLocalizerFactory, IStringLocalizerFactory, ILorronixStringLocalizerFactory
{
    private readonly ICultureInfoProvider _cultureInfoProvider;

    public ApplicationStringLocalizerFactory(ICultureInfoProvider cultureInfoProvider)
    {
        _cultureInfoProvider = cultureInfoProvider;
    }

    public IStringLocalizer Create(Type resourceSource)
    {
        return Create(_cultureInfoProvider.CurrentUICulture);
    }

    public IStringLocalizer Create(string baseName, string location)
    {
        return Create(_cultureInfoProvider.CurrentUICulture);
    }

    public IStringLocalizer Create(CultureInfo cultureInfo)
    {
        return new ApplicationStringLocalizer(_cultureInfoProvider, [cultureInfo.Name]);
    }

    public IStringLocalizer Create(IEnumerable<string> availableLocales)
    {
        return new ApplicationStringLocalizer(_cultureInfoProvider, availableLocales);
    }
}
