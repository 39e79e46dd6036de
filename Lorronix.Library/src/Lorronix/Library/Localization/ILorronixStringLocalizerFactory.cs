using Microsoft.Extensions.Localization;
using System.Globalization;

namespace Lorronix.Library.Localization;

/// <summary>
/// Factory that provides StringLocalizers using embedded resx resourced in the own project.
/// </summary>
public interface ILorronixStringLocalizerFactory
{
	/// <summary>
	/// Creates instance of the <see cref="IStringLocalizer"/> given a <see cref="CultureInfo"/> parameter.
	/// </summary>
	/// <param name="cultureInfo">culture info used to extract a kind of resources.</param>
	/// <returns>the created instance.</returns>
	IStringLocalizer Create(CultureInfo cultureInfo);
}
