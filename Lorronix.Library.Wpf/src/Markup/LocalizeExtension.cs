/*
 * XAML markup extension that gives localized text which follows culture changes. At run time it
 * resolves IStringLocalizer and ILocalizationService from the Prism container, wraps them in a
 * LocalizedString and returns a OneWay binding to its Value. LocalizedString recomputes Value on
 * each OnCultureChanged and raises PropertyChanged, which updates the target. In design mode the
 * Key itself is formatted instead. Both paths share FormatText: a case change, then an optional
 * string.Format.
 */
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

using Microsoft.Extensions.Localization;

using Prism.Ioc;

using Lorronix.Applications.Localization;

namespace Lorronix.Library.Wpf.Markup;

[MarkupExtensionReturnType(typeof(string))]
public class LocalizeExtension : MarkupExtension
{
    public Case Case { get; set; }
    public string Key { get; set; }
    public string StringFormat { get; set; }

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        if (DesignModeProvider())
        {
            return FormatText(Key, Case, StringFormat);
        }

        var stringLocalizer = ContainerLocator.Container.Resolve<IStringLocalizer>();
        var localizationService = ContainerLocator.Container.Resolve<ILocalizationService>();

        var localizedString = new LocalizedString(Key, Case, StringFormat, stringLocalizer, localizationService);

        // Binding.ProvideValue with the same service provider produces what WPF applies to the
        // target property.
        return new Binding(nameof(localizedString.Value))
        {
            Source = localizedString,
            Mode = BindingMode.OneWay
        }.ProvideValue(serviceProvider);
    }

    private static string FormatText(string text, Case textCase, string format)
    {
        // Example: Case.Upper with text "save" and format "{0}:" gives "SAVE:". Any other Case
        // leaves the text unchanged.
        var caseFormattedText = textCase switch
        {
            Case.Upper => text.ToUpperInvariant(),
            Case.Lower => text.ToLowerInvariant(),
            _ => text
        };

        if (string.IsNullOrEmpty(format))
        {
            return caseFormattedText;
        }

        // The text fills {0} in the format, which is applied with invariant culture.
        return string.Format(CultureInfo.InvariantCulture, format, caseFormattedText);
    }

    /// <summary>
    /// Replaceable within the assembly; by default it asks the WPF designer whether it is running.
    /// </summary>
    internal Func<bool> DesignModeProvider { get; set; } = () => DesignerProperties.GetIsInDesignMode(new DependencyObject());

    public class LocalizedString : INotifyPropertyChanged
    {
        private readonly string _key;
        private readonly Case _textCase;
        private readonly string _stringFormat;
        private readonly IStringLocalizer _stringLocalizer;
        private string _value;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Value
        {
            get => _value;
            set
            {
                // The ordinal comparison skips notification when the text is unchanged, for
                // example after a culture change that gives the same string.
                if (!string.Equals(_value, value, StringComparison.Ordinal))
                {
                    _value = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
                }
            }
        }

        public LocalizedString(string key, Case textCase, string stringFormat, IStringLocalizer stringLocalizer, ILocalizationService localizationService)
        {
            _key = key;
            _textCase = textCase;
            _stringFormat = stringFormat;
            _stringLocalizer = stringLocalizer;

            // Value is computed once before subscribing, so the binding has text at once.
            Value = GetText();

            // The service keeps a reference to this instance through the handler for as long as
            // the subscription lasts.
            localizationService.OnCultureChanged += LocalizationService_OnCultureChanged;
        }

        private void LocalizationService_OnCultureChanged(object sender, EventArgs e)
        {
            Value = GetText();
        }

        private string GetText()
        {
            // Copies the default cultures onto this thread first, so a localizer that reads the
            // current UI culture sees the selected one.
            TrySetCurrentThreadCultureInfo();

            var localizedString = _stringLocalizer.GetString(_key);

            // The localizer's LocalizedString converts implicitly to its string value when it is
            // passed to FormatText.
            return FormatText(localizedString, _textCase, _stringFormat);
        }

        private static void TrySetCurrentThreadCultureInfo()
        {
            // Each default is copied on its own, so one can be applied while the other is null.
            if (CultureInfo.DefaultThreadCurrentCulture != null)
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture;
            }

            if (CultureInfo.DefaultThreadCurrentUICulture != null)
            {
                System.Threading.Thread.CurrentThread.CurrentUICulture = CultureInfo.DefaultThreadCurrentUICulture;
            }
        }
    }
}
