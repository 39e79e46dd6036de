/*
 * Names three dialog buttons, positive, neutral and negative, each with an id key and an icon key;
 * every value repeats its field's name.
 */
using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Applications.Dialogs;

[ExcludeFromCodeCoverage]
public static class Constants
{
    public const string PositiveButtonId = "PositiveButtonId";
    public const string PositiveButtonIconId = "PositiveButtonIconId";

    public const string NeutralButtonId = "NeutralButtonId";
    public const string NeutralButtonIconId = "NeutralButtonIconId";

    public const string NegativeButtonId = "NegativeButtonId";
    public const string NegativeButtonIconId = "NegativeButtonIconId";
}
