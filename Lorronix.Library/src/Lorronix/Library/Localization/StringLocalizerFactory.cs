/*
 * Creates a new StringLocalizer on each call, and each one loads its own string table. The Type
 * and baseName/location overloads ignore their arguments and use the provider's CurrentUICulture
 * as read at call time.
 */
using System.Globalization;
using Microsoft.Extensions.Localization;
using Lorronix.Library.Core.Utilities;

namespace Lorronix.Library.Localization;

internal sealed class StringLocalizerFactory : IStringLocalizerFactory, ILorronixStringLocalizerFactory
{
    private readonly ICultureInfoProvider _cultureInfoProvider;

    public StringLocalizerFactory(ICultureInfoProvider cultureInfoProvider)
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
        return new StringLocalizer(cultureInfo);
    }
}
