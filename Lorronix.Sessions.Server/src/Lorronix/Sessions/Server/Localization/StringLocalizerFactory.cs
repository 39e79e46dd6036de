/*
 * Hands out a new resource-backed localizer on every call, ignoring the type, base name and
 * location it is given.
 */
using Microsoft.Extensions.Localization;

namespace Lorronix.Sessions.Server.Localization;

internal sealed class StringLocalizerFactory : IStringLocalizerFactory
{
    public IStringLocalizer Create(Type resourceSource)
    {
        return new StringLocalizer();
    }

    public IStringLocalizer Create(string baseName, string location)
    {
        return new StringLocalizer();
    }
}
