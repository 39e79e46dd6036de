/*
 * Reads the current thread's UI culture on each access, through an interface.
 */
using System.Globalization;

namespace Lorronix.Library.Core.Utilities;

public class CultureInfoProvider : ICultureInfoProvider
{
    public CultureInfo CurrentUICulture => CultureInfo.CurrentUICulture;
}
