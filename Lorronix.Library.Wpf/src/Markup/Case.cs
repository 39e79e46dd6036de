namespace Lorronix.Library.Wpf.Markup;

/// <summary>
/// Letter case applied to a localized text by LocalizeExtension.
/// </summary>
public enum Case
{
    None,
    Upper,
    Lower
}
