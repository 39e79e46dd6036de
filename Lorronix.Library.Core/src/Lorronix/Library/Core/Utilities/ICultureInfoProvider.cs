/*
 * Abstracts access to the current UI culture as a CultureInfo.
 */
using System.Globalization;

namespace Lorronix.Library.Core.Utilities;

public interface ICultureInfoProvider
{
    CultureInfo CurrentUICulture { get; }
}
