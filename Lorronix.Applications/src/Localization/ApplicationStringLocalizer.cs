/*
 * String localizer that reads its culture from the provider's current UI culture each time the
 * base asks for it, instead of capturing the culture at construction; the locale list goes to the
 * base.
 */
using Lorronix.Library.Core.Utilities;
using Lorronix.Library.Localization;

namespace Lorronix.Applications.Localization
{
    public class ApplicationStringLocalizer : StringLocalizerBase
    {
        private readonly ICultureInfoProvider _cultureInfoProvider;

        protected override System.Globalization.CultureInfo CurrentCulture { get => _cultureInfoProvider.CurrentUICulture; }

        public ApplicationStringLocalizer(
            ICultureInfoProvider cultureInfoProvider,
            IEnumerable<string> availableLocales
        ) : base(availableLocales)
        {
            _cultureInfoProvider = cultureInfoProvider;
        }
    }
}
