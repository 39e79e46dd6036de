/*
 * Derives a single uppercase letter from the user name in its own AuthData and falls back to "U"
 * when the name is null or empty; for example, "alice" gives "A".
 */
namespace Lorronix.Player.Library.Authentication;

internal sealed class DefaultAuthService : IAuthService
{
    public string GetLogoWord()
    {
        return GetUpperCaseInitial(Data.User);
    }

    private static string GetUpperCaseInitial(string text)
    {
        string initial = "U";

        if (!string.IsNullOrEmpty(text) && text.Length > 0)
        {
            initial = text[..1];
            initial = initial.ToUpperInvariant();
        }

        return initial;
    }

    public AuthData Data { get; } = new();
}
